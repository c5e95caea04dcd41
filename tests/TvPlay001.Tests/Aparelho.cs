using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the app as the launcher does, in its own process with its own HOME, against its own
/// in-process server serving a copy of the sample data.
/// </summary>
public sealed class Aparelho : IDisposable
{
    public readonly string Home = Pasta();
    public readonly string Dados = Pasta();
    readonly WebApplication servidor;
    public readonly string Endereco;

    public Aparelho(int validade = 20)
    {
        var origem = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(origem, "stubs", "Server", "data")))
            origem = Path.GetDirectoryName(origem);
        foreach (var arquivo in Directory.GetFiles(Path.Combine(origem, "stubs", "Server", "data")))
            File.Copy(arquivo, Path.Combine(Dados, Path.GetFileName(arquivo)));
        servidor = Servidor.Criar(new[] { "--urls", "http://127.0.0.1:0" }, Dados, validade);
        servidor.StartAsync().Wait();
        Endereco = servidor.Urls.First();
        var versao = Path.Combine(Dados, "versao.json");
        File.WriteAllText(versao, File.ReadAllText(versao).Replace("127.0.0.1:5080", new Uri(Endereco).Authority));
    }

    static string Pasta()
    {
        var pasta = Path.Combine(Path.GetTempPath(), "tvplay-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(pasta);
        return pasta;
    }

    /// <summary>Changes the config the server hands out.</summary>
    public void Versao(Action<JObject> mudar) => Json("versao.json", j => mudar((JObject)j));

    /// <summary>Changes the categories row (-1) of the channel list the server hands out.</summary>
    public void Categorias(Action<JArray> mudar) => Json("lista.json", j =>
    {
        var linha = j.First(v => (string)v["Id"] == "-1");
        var categorias = JArray.Parse((string)linha["Name"]);
        mudar(categorias);
        linha["Name"] = categorias.ToString();
    });

    void Json(string nome, Action<JToken> mudar)
    {
        var arquivo = Path.Combine(Dados, nome);
        var json = JToken.Parse(File.ReadAllText(arquivo));
        mudar(json);
        File.WriteAllText(arquivo, json.ToString());
    }

    /// <summary>Points the app's repositories at the database this device's app uses.</summary>
    public void Banco(Action acao)
    {
        Directory.CreateDirectory(Path.Combine(Home, "Documents"));
        TvPlay001.Classes.Configurar.LocalLiteDBPath = Path.Combine(Home, "Documents", "TvPlay001.db");
        acao();
    }

    /// <summary>Starts the app, types the commands (one a line) and returns what the console printed.</summary>
    public string Rodar(string comandos, string pacotes = "", string urlVersao = null)
    {
        var inicio = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Launcher.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        inicio.Environment["HOME"] = Home;
        inicio.Environment["TVPLAY_URL_VERSAO"] = urlVersao ?? Endereco + "/versao.json";
        inicio.Environment["ANDROID_PACKAGES"] = pacotes;
        using (var processo = Process.Start(inicio))
        {
            var erro = processo.StandardError.ReadToEndAsync();
            var saida = processo.StandardOutput.ReadToEndAsync();
            processo.StandardInput.Write(comandos.Replace("; ", "\n") + "\n");
            processo.StandardInput.Close();
            if (!processo.WaitForExit(180000))
                processo.Kill(true);
            return saida.Result + erro.Result;
        }
    }

    /// <summary>The last screen printed before the given command line (or the last one).</summary>
    public static string Tela(string saida, int comando = -1)
    {
        var partes = saida.Split("\n> ");
        return partes[comando < 0 ? partes.Length + comando : comando];
    }

    public void Dispose()
    {
        // Off the device's main-thread context, which nothing pumps once a test has left it.
        Task.Run(() => servidor.StopAsync()).Wait();
        foreach (var pasta in new[] { Home, Dados })
            try { Directory.Delete(pasta, true); } catch (IOException) { }
    }
}
