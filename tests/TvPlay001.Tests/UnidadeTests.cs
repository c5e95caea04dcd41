/*
 * Exercises the shared code against a throwaway database file and small in-process servers. xUnit
 * builds a new instance per test, so the constructor gives each test its own empty folder and
 * database path before any repository opens it, and Dispose removes that folder afterwards. The
 * tests cover repository queries and ordering, string decryption, URL signing, and the version,
 * signing and list downloads. Network tests either script a raw TCP listener or use Aparelho,
 * whose Endereco supplies the base URL and whose Categorias lets a test edit the served list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using TvPlay001.Classes;
using TvPlay001.Models;
using TvPlay001.ViewModels;
using Xunit;

/// <summary>The shared part's rules, on a temporary database and an in-process server.</summary>
public class UnidadeTests : IDisposable
{
    /// <summary>
    /// A GUID without dashes keeps parallel tests from sharing a database file.
    /// </summary>
    readonly string pasta = Path.Combine(Path.GetTempPath(), "tvplay-" + Guid.NewGuid().ToString("N"));

    public UnidadeTests()
    {
        Directory.CreateDirectory(pasta);
        // This must be set before the first repository is created, or the repository would open a
        // different database.
        Configurar.LocalLiteDBPath = Path.Combine(pasta, "TvPlay001.db");
    }

    [Fact]
    public void Repositorios_ConsultamEOrdenamPorNome()
    {
        using (var repositorio = new TvPlay001.Repositorio.SubCategoria())
            repositorio.InsertAll(new List<SubCategory>
            {
                new SubCategory { Id = "2", Category = "1", Name = "VARIEDADES" },
                new SubCategory { Id = "1", Category = "1", Name = "NOTICIAS" },
                new SubCategory { Id = "3", Category = "10", Name = "NOTICIAS 24H" },
            });
        // The filter "not" should match names from both categories, ignoring case, and come back
        // sorted by name.
        var viewModel = new ItemsViewModel { FiltroVideo = "not" };
        viewModel.ExecuteLoadPesquisaCommand();
        Assert.Equal(new[] { "NOTICIAS", "NOTICIAS 24H" }, viewModel.Pesquisa.Select(s => s.Name));
        using (var repositorio = new TvPlay001.Repositorio.SubCategoria())
        {
            // FindAll matches the category exactly, so the "10" entry is left out even though it
            // begins with "1".
            Assert.Equal(new[] { "NOTICIAS", "VARIEDADES" }, repositorio.FindAll("1").Select(s => s.Name));
            Assert.Equal("3", repositorio.First("NOTICIAS 24H").Id);
        }

        using (var repositorio = new TvPlay001.Repositorio.Video())
        {
            repositorio.InsertAll(new List<Video>
            {
                new Video { Id = "2", Name = "Z", TvgId = "NOTICIAS" },
                new Video { Id = "1", Name = "A", TvgId = "NOTICIAS" },
                new Video { Id = "3", Name = "B", TvgId = "VARIEDADES" },
            });
            // Find selects by TvgId and sorts by Name, so the inserted order Z, A becomes A, Z.
            Assert.Equal(new[] { "A", "Z" }, repositorio.Find("NOTICIAS").Select(v => v.Name));
            Assert.Equal("3", repositorio.First("B").Id);
            repositorio.DeleteAll();
            Assert.Empty(repositorio.Find("NOTICIAS"));
        }

        using (var repositorio = new TvPlay001.Repositorio.Favorito())
        {
            repositorio.Insert(new Favorito { Id = "2", Name = "Z" });
            repositorio.Insert(new Favorito { Id = "1", Name = "A" });
            Assert.Equal(new[] { "A", "Z" }, repositorio.FindAll().Select(f => f.Name));
            repositorio.Delete(repositorio.FindName("Z"));
            Assert.Null(repositorio.FindId("2"));
        }

        using (var repositorio = new TvPlay001.Repositorio.VersaoCompleta())
        {
            // An empty table yields null, not an exception.
            Assert.Null(repositorio.First());
            repositorio.Insert(new TvPlay001.Models.VersaoCompleta());
            Configurar.VersaoCompleta = true;
            // A default record is inactive.
            Assert.False(repositorio.First().Ativo);
            // The getter is expected to follow the stored record, so the true assigned just above
            // does not stay.
            Assert.False(Configurar.VersaoCompleta);
        }
    }

    [Fact]
    public void Descriptografia_LeOFormatoDosDadosEFalhaComTextoVazio()
    {
        var versao = JObject.Parse(File.ReadAllText(Dados("versao.json")));
        Assert.Equal("TvPlayOnline/1.0", Configurar.Descriptografia((string)versao["User"]));
        // Input that is not base64 gives an empty string instead of throwing.
        Assert.Equal(string.Empty, Configurar.Descriptografia("não é base64"));
    }

    [Fact]
    public void Assinatura_DependeDoIpDaHoraEDaValidade()
    {
        var assinatura = Configurar.BuildProtectedURLWithValidity("WMS_AUTH_PASSWORD", "127.0.0.1", 20, "12/13/2026 7:00:00 PM");
        Assert.StartsWith("?wmsAuthSign=", assinatura);
        // The 13 characters of "?wmsAuthSign=" are skipped to reach the base64 payload.
        var campos = Encoding.UTF8.GetString(Convert.FromBase64String(assinatura.Substring(13)));
        // A 22-character body plus "==" is 24 base64 characters, which encodes a 16-byte hash.
        Assert.Matches(@"^server_time=12/13/2026 7:00:00 PM&hash_value=\S{22}==&validminutes=20$", campos);
        // Changing the IP or the validity minutes must change the signature, so both are part of
        // the hashed input.
        Assert.NotEqual(assinatura, Configurar.BuildProtectedURLWithValidity("WMS_AUTH_PASSWORD", "127.0.0.2", 20, "12/13/2026 7:00:00 PM"));
        Assert.NotEqual(assinatura, Configurar.BuildProtectedURLWithValidity("WMS_AUTH_PASSWORD", "127.0.0.1", 21, "12/13/2026 7:00:00 PM"));
    }

    [Fact]
    public async Task InitVersao_EsperaOServidorSemPrenderQuemChama()
    {
        // Port 0 lets the system choose a free port, which is then read back into the URL.
        var ouvinte = new TcpListener(IPAddress.Loopback, 0);
        ouvinte.Start();
        Configurar.URLVersao = $"http://127.0.0.1:{((IPEndPoint)ouvinte.LocalEndpoint).Port}/versao.json";
        var tarefa = new Atualiza().InitVersao();
        // The task must still be pending here, because no connection has been accepted yet, so the
        // call cannot have finished synchronously.
        Assert.False(tarefa.IsCompleted);
        using (var conexao = await ouvinte.AcceptTcpClientAsync())
        {
            var fluxo = conexao.GetStream();
            // Only the request line is read, which is enough to know the request arrived before
            // the reply is sent.
            await new StreamReader(fluxo).ReadLineAsync();
            var corpo = File.ReadAllBytes(Dados("versao.json"));
            // Content-Length and Connection: close let the client read the whole body and then see
            // the connection end when this block disposes it.
            await fluxo.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {corpo.Length}\r\nConnection: close\r\n\r\n").Concat(corpo).ToArray());
        }
        Assert.True(await tarefa);
        Assert.Equal("TvPlayOnline/1.0", Configurar.Versao.User);
        ouvinte.Stop();
    }

    [Fact]
    public async Task WMSAuth_AssinaOEnderecoQueOServidorDeStreamAceita()
    {
        using (var aparelho = new Aparelho())
        {
            var original = "http://0.0.0.0:0000/live/password-noticias1/playlist.m3u8";
            Configurar.Versao = new Versao { Server = new Uri(aparelho.Endereco).Authority };
            // A URL that already has a query string is expected back unchanged.
            Assert.Equal(original + "?return", await new Atualiza().WMSAuth(original + "?return"));

            var assinado = await new Atualiza().WMSAuth(original);
            // The host is replaced by the server's address, and the path segment is rewritten
            // before the signature is added.
            Assert.StartsWith(aparelho.Endereco + "/live/chave-noticias1/playlist.m3u8?wmsAuthSign=", assinado);
            using (var cliente = new HttpClient())
            {
                Assert.Equal(200, (int)(await cliente.GetAsync(assinado)).StatusCode);
                // Altering the signature must be refused with 403, which shows the stream server
                // actually checks it.
                Assert.Equal(403, (int)(await cliente.GetAsync(assinado.Replace("wmsAuthSign=", "wmsAuthSign=A"))).StatusCode);
            }

            Configurar.Versao.Server = "127.0.0.1:9";
            // With Server pointing elsewhere, the original URL is expected back unsigned.
            Assert.Equal(original, await new Atualiza().WMSAuth(original));
        }
    }

    [Fact]
    public async Task InitApi_SubstituiCategoriasSubcategoriasECanais()
    {
        using (var aparelho = new Aparelho())
        {
            Configurar.Versao = new Versao { URLListaTV = aparelho.Endereco + "/lista.json", URLListaTVCompleta = aparelho.Endereco + "/lista.json" };
            await new Atualiza().InitApi();
            // The served list is cut to its first category between the two loads.
            aparelho.Categorias(c => { while (c.Count > 1) c.RemoveAt(1); });
            await new Atualiza().InitApi();
            // A single remaining category shows that the second load replaced the stored data
            // instead of adding to it.
            using (var repositorio = new TvPlay001.Repositorio.Categoria())
                Assert.Equal(new[] { "CANAIS ABERTOS" }, repositorio.FindAll().Select(c => c.Name));
            using (var repositorio = new TvPlay001.Repositorio.SubCategoria())
                Assert.Equal(6, repositorio.Find("").Count);
            using (var repositorio = new TvPlay001.Repositorio.Video())
                Assert.Equal(2, repositorio.Find("NOTICIAS").Count);
        }
    }

    /// <summary>
    /// Walks up from the test binary folder until an ancestor holds stubs/Server/data, so the data
    /// files are found wherever the build output lands.
    /// </summary>
    static string Dados(string nome)
    {
        var origem = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(origem, "stubs", "Server", "data")))
            origem = Path.GetDirectoryName(origem);
        return Path.Combine(origem, "stubs", "Server", "data", nome);
    }

    public void Dispose()
    {
        // An IOException, for example from a file still held open, is ignored so cleanup cannot
        // fail a test that passed.
        try { Directory.Delete(pasta, true); } catch (IOException) { }
    }
}
