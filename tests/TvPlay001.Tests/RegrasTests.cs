/*
 * Checks the app's branching rules by running it as a separate process against Aparelho's local
 * server. Between runs the tests change the served config, the channel list or the stored
 * database. Each test types a semicolon-separated script through Rodar and reads single screens
 * with Tela. Tela(s, k) is the output after the k-th command, counting from 1, and Tela(s) is the
 * output after the last. Runs of one Aparelho share its HOME, so a later run sees what an earlier
 * one stored.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;
using static Aparelho;

/// <summary>The rules and branches the jobs rest on, run from the console.</summary>
public class RegrasTests
{
    [Fact]
    public void VersaoNova_ForcadaLimpaAListaEOpcionalPergunta()
    {
        using (var aparelho = new Aparelho())
        {
            aparelho.Versao(v => { v["VersaoApp"] = 7; v["Force"] = true; });
            // With a newer VersaoApp and Force set, the first wait opens the app download instead
            // of showing the list. After going offline, the final wait shows the offline alert
            // above the list.
            var forcada = aparelho.Rodar("wait; network off; menu Versão completa; back; wait");
            Assert.Contains($"opened: {aparelho.Endereco}/app.apk", forcada);
            Assert.DoesNotContain("1. FAVORITOS", Tela(forcada, 1));
            Assert.Contains("alert: Info | A conexão com a internet aparenta estar offline | [OK]", Tela(forcada));
            Assert.Contains("1. FAVORITOS", Tela(forcada));

            // With Force false the same newer version asks first. Answering Não at command 2 lets
            // the final wait load the full list up to SITE OFICIAL.
            aparelho.Versao(v => v["Force"] = false);
            var opcional = aparelho.Rodar("wait; answer Não; wait");
            Assert.Contains("alert: TvPlay Online | Temos uma nova versão do aplicativo disponível. Deseja atualizar agora? | [Sim] [Não]", Tela(opcional, 1));
            Assert.Contains("7. SITE OFICIAL", Tela(opcional));
        }
    }

    [Fact]
    public void Lista_BaixadaComMenosDe4CategoriasOuVersaoNovaDoServidor()
    {
        using (var aparelho = new Aparelho())
        {
            // Keeps only the first two categories of the -1 row, so the first run stores a short
            // list.
            aparelho.Categorias(c => { while (c.Count > 2) c.RemoveAt(2); });
            aparelho.Rodar("wait");
            // The stored list is short, so the next start downloads again. NOVA A shows as entry
            // 4, after FAVORITOS and the two kept categories.
            aparelho.Categorias(c => c.Add(new JObject { ["Id"] = "7", ["Name"] = "NOVA A" }));
            Assert.Contains("4. NOVA A", Tela(aparelho.Rodar("wait")));

            // With NOVA A stored, the list is kept, so NOVA B stays hidden until the config's
            // VersaoLista is raised to 2.
            aparelho.Categorias(c => c.Add(new JObject { ["Id"] = "8", ["Name"] = "NOVA B" }));
            Assert.DoesNotContain("NOVA B", Tela(aparelho.Rodar("wait")));

            aparelho.Versao(v => v["VersaoLista"] = 2);
            Assert.Contains("5. NOVA B", Tela(aparelho.Rodar("wait")));
        }
    }

    [Fact]
    public void Lista_InvalidaMostraOAlertaDeFalha()
    {
        using (var aparelho = new Aparelho())
        {
            // This text is not valid JSON, so the download fails: the alert appears and no second
            // entry is listed.
            File.WriteAllText(Path.Combine(aparelho.Dados, "lista.json"), "[{");
            var saida = aparelho.Rodar("wait");
            Assert.Contains("alert: Info | Não foi possível conectar no servidor (ex). | [OK]", Tela(saida));
            Assert.DoesNotContain("2.", Tela(saida));
        }
    }

    [Fact]
    public void ListaTemp3_LeAListaTemporariaETocaSemMenuDePlayer()
    {
        using (var aparelho = new Aparelho())
        {
            // Builds temp.json from the sample list minus its second category, which the first
            // screen must then lack.
            var lista = JArray.Parse(File.ReadAllText(Path.Combine(aparelho.Dados, "lista.json")));
            var categorias = JArray.Parse((string)lista[0]["Name"]);
            categorias.RemoveAt(1);
            lista[0]["Name"] = categorias.ToString();
            File.WriteAllText(Path.Combine(aparelho.Dados, "temp.json"), lista.ToString());
            // Lista TEMP3 together with URLListaTemp makes the app read this copy instead of
            // lista.json.
            aparelho.Versao(v => { v["Lista"] = "TEMP3"; v["URLListaTemp"] = aparelho.Endereco + "/temp.json"; });
            var saida = aparelho.Rodar("wait; tap 2; wait; tap 1; wait; tap 1; wait");
            Assert.DoesNotContain("CANAIS PREMIUM", Tela(saida, 1));
            // Channels from this list play directly, so no player chooser appears anywhere in the
            // output.
            Assert.DoesNotContain("choose:", saida);
            Assert.Contains("playing", Tela(saida));
        }
    }

    [Fact]
    public void Senha_CadastradaConfirmadaEConferida()
    {
        using (var aparelho = new Aparelho())
        {
            // Commands 2–5 register 123, mistype the confirmation and get the mismatch alert.
            // Commands 6–9 register 123 twice and open the premium category. At 11 a password is
            // already set, so only one prompt appears, and 999 at 12 is rejected. Commands 14–16
            // enter with 123.
            var saida = aparelho.Rodar("wait; tap 3; input 123; input 321; answer OK; tap 3; input 123; input 123; wait; back; tap 3; input 999; answer OK; tap 3; input 123; wait");
            Assert.Contains("input: Cadastre sua senha | Cadastre uma senha para continuar. | (senha) | [OK] [Cancelar]", Tela(saida, 2));
            Assert.Contains("input: Confirme sua senha |  | (senha) | [OK] [Cancelar]", Tela(saida, 3));
            Assert.Contains("alert: TvPlay Online | As senhas não são iguais. Tente novamente! | [OK]", Tela(saida, 4));
            Assert.Contains("1. PREMIUM", Tela(saida, 9));
            Assert.Contains("input: Digite sua senha |  | (senha) | [OK] [Cancelar]", Tela(saida, 11));
            Assert.Contains("alert: TvPlay Online | Senha incorreta! | [OK]", Tela(saida, 12));
            Assert.Contains("== CANAIS PREMIUM * ==", Tela(saida));
            Assert.Contains("1. PREMIUM", Tela(saida));
        }
    }

    [Fact]
    public void CategoriasEspeciais_CodigoVersaoCompletaESite()
    {
        using (var aparelho = new Aparelho())
        {
            // Command 3 presses ENTRAR with the code field empty and gets Código inválido. After
            // the code is typed, command 6 lists the blocked category. Categories 5 and 6 both
            // open the page with the share button, and 7 opens the site address.
            var saida = aparelho.Rodar("wait; tap 4; press ENTRAR; answer OK; type EntrySenha ann86; press ENTRAR; back; tap 5; back; tap 6; back; tap 7");
            Assert.Contains("entry EntrySenha:  (informe o código de acesso)", Tela(saida, 2));
            Assert.DoesNotContain("1. BLOQUEADOS", Tela(saida, 2));
            Assert.Contains("alert: TvPlay Online | Código inválido | [OK]", Tela(saida, 3));
            Assert.Contains("1. BLOQUEADOS", Tela(saida, 6));
            Assert.Contains("button: Compartilhar o App", Tela(saida, 8));
            Assert.Contains("button: Compartilhar o App", Tela(saida, 10));
            Assert.Contains($"opened: {aparelho.Endereco}/site", Tela(saida));
        }
    }

    [Fact]
    public void Player_AssinaturaVencidaMostraOErroEFecha()
    {
        // The server is built with validade -1. At Tela(saida, 8), the wait after choosing the
        // internal player, playback fails with the error dialog, and OK at command 9 returns to
        // the NOTICIAS channels.
        using (var aparelho = new Aparelho(validade: -1))
        {
            var saida = aparelho.Rodar("wait; tap 2; wait; tap 1; wait; tap 1; answer Player interno; wait; answer OK");
            Assert.Contains("error", Tela(saida, 8));
            Assert.Contains("dialog:  | Este vídeo não pode ser reproduzido no momento. | [OK]", Tela(saida, 8));
            Assert.Contains("== NOTICIAS ==", Tela(saida));
        }
    }

    [Fact]
    public void PlayersExternos_ProPreferidoVlcChromeEInstalacao()
    {
        using (var aparelho = new Aparelho())
        {
            // The second argument is the installed-package list. MX Player at command 7 starts a
            // VIEW intent on the Pro package, with the signed address and User-Agent header. VLC
            // at command 10 uses its own package, and Chrome ends in the internal player.
            var instalados = aparelho.Rodar("wait; tap 2; wait; tap 1; wait; tap 1; answer MX Player; wait; tap 1; answer VLC; wait; tap 1; answer Chrome; wait", "com.mxtech.videoplayer.pro,org.videolan.vlc");
            Assert.Matches(@"started: android.intent.action.VIEW http://127.0.0.1:\d+/live/chave-noticias1/playlist.m3u8\?wmsAuthSign=\S+ video/\* package=com.mxtech.videoplayer.pro title=TvPlay Online headers=User-Agent,IxrodorTvPlayOnline/1.0", Tela(instalados, 8));
            Assert.Contains("video/* package=org.videolan.vlc title=TvPlay Online", Tela(instalados, 11));
            Assert.Contains("== PlayerInternoActivity ==", Tela(instalados));

            // With nothing installed, choosing MX Player offers installation. The store link it
            // opens names the free package, not Pro.
            var semPlayer = aparelho.Rodar("wait; tap 2; wait; tap 1; wait; tap 1; answer MX Player; wait; answer Instalar Player");
            Assert.Contains("dialog: TvPlay Online | Você não tem o 'MX Player' instalado, clique a baixo para instalar! | [Instalar Player] [Cancelar]", Tela(semPlayer, 8));
            Assert.Contains("opened: https://play.google.com/store/apps/details?id=com.mxtech.videoplayer.ad", Tela(semPlayer));
        }
    }

    [Fact]
    public void Compartilhar_UltimoCompartilhamentoEAgradecimento()
    {
        using (var aparelho = new Aparelho())
        {
            // Banco points this process at the database file under the device's HOME, so the app
            // starts with the seeded count of 4.
            aparelho.Banco(() =>
            {
                using (var repositorio = new TvPlay001.Repositorio.Compartilhamento())
                    repositorio.Insert(new TvPlay001.Models.Compartilhamento { Quantidade = 4 });
            });
            // With 4 shares stored, the first popup says one is missing. After one more share and
            // two waits, the reopened popup thanks the user.
            var saida = aparelho.Rodar("menu Compartilhar; press COMPARTILHAR; wait; wait; menu Compartilhar");
            Assert.Contains("label: Falta apenas 1 compartilhamento", Tela(saida, 1));
            Assert.Contains("label: Obrigado por compartilhar!", Tela(saida));
        }
    }

    [Fact]
    public void VersaoCompleta_SemContatoIndisponivel()
    {
        using (var aparelho = new Aparelho())
        {
            // With Contato emptied in the served config, the WhatsApp contact button answers with
            // the unavailable alert.
            aparelho.Versao(v => v["Contato"] = "");
            var saida = aparelho.Rodar("wait; menu Entre em contato; press Entre em contato (WhatsApp)");
            Assert.Contains("alert: TvPlay Online | Indisponível no momento | [OK]", Tela(saida));
        }
    }

    [Fact]
    public void VideoPremiado_FalhaAoCarregarVoltaAoIntersticial()
    {
        using (var aparelho = new Aparelho())
        {
            aparelho.Versao(v => v["Reward1"] = true);
            // Reward1 asks for a rewarded video, which can't load offline, so command 4's screen
            // is Pesquisa with no interstitial. Going back and searching again shows the
            // interstitial before Pesquisa.
            var saida = aparelho.Rodar("wait; network off; menu search.png; wait; back; menu search.png");
            Assert.DoesNotContain("interstitial:", Tela(saida, 4));
            Assert.Contains("== Pesquisa ==", Tela(saida, 4));
            Assert.Contains("interstitial: ADMOB_INTERSTITIAL_ID", Tela(saida));
            Assert.Contains("== Pesquisa ==", Tela(saida));
        }
    }
}
