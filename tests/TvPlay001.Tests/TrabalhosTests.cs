/*
 * Runs one short test per user-facing job of the app, each driving the app process of a fresh
 * Aparelho through a command script and reading screens with Tela. Categorias is the home list
 * built from the unmodified sample data. Its numbering carries into the scripts: tap 2 opens
 * CANAIS ABERTOS, whose subcategories are NOTICIAS and VARIEDADES. Runs of one Aparelho share
 * HOME, so a second run starts from what the first stored.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;
using static Aparelho;

/// <summary>One short test a job of the app, run from the start command's console.</summary>
public class TrabalhosTests
{
    const string Categorias = "1. FAVORITOS\n2. CANAIS ABERTOS\n3. CANAIS PREMIUM *\n4. CATEGORIA BLOQUEADA\n5. ESPORTE/FUTEBOL AO VIVO\n6. SERIES #\n7. SITE OFICIAL";

    [Fact]
    public void Inicio_BaixaAListaEDepoisMostraAGuardadaQuandoOServidorFalha()
    {
        using (var aparelho = new Aparelho())
        {
            // A fresh HOME forces a download, so the first run shows the whole list and no popup.
            var primeira = aparelho.Rodar("wait");
            Assert.Contains(Categorias, Tela(primeira));
            Assert.DoesNotContain("== popup", primeira);

            // The second run's version address gets no answer. Tela(segunda, 0), the output before
            // any command, already shows the stored list, and the first wait brings the connection
            // alert. Avaliar still opens this server's store address, carried over from the first
            // run's config.
            var segunda = aparelho.Rodar("wait; answer OK; menu Avaliar", urlVersao: "http://127.0.0.1:9/versao.json");
            Assert.Contains(Categorias, Tela(segunda, 0));
            Assert.Contains("alert: Info | Não foi possível conectar no servidor. | [OK]", Tela(segunda, 1));
            Assert.Contains($"opened: {aparelho.Endereco}/loja", Tela(segunda));
        }
    }

    [Fact]
    public void Atualizar_BaixaAListaDeNovoOuAvisaQueEstaOffline()
    {
        using (var aparelho = new Aparelho())
        {
            aparelho.Rodar("wait");
            // The category is added after the first run stored its list. It appears only once
            // Atualizar downloads again (Tela 3), not at startup (Tela 1).
            aparelho.Categorias(c => c.Add(new JObject { ["Id"] = "9", ["Name"] = "NOVA CATEGORIA" }));
            var saida = aparelho.Rodar("wait; menu Atualizar; wait; network off; menu Atualizar");
            Assert.DoesNotContain("NOVA CATEGORIA", Tela(saida, 1));
            Assert.Contains("6. NOVA CATEGORIA", Tela(saida, 3));
            // Turning the network off leaves no loading line, and Atualizar while offline ends in
            // the offline alert.
            Assert.DoesNotContain("loading:", Tela(saida, 4));
            Assert.Contains("alert: Info | A conexão com a internet aparenta estar offline | [OK]", Tela(saida));
        }
    }

    [Fact]
    public void Pesquisa_MostraSubcategoriasQueContemOTextoEAbreSeusCanais()
    {
        using (var aparelho = new Aparelho())
        {
            // With the default config, opening search shows an interstitial. Searching Not matches
            // only NOTICIAS, and tapping it lists that subcategory's two channels.
            var saida = aparelho.Rodar("wait; menu search.png; search Not; wait; tap 1; wait");
            Assert.Contains("== Pesquisa ==", Tela(saida, 2));
            Assert.Contains("interstitial: ADMOB_INTERSTITIAL_ID", Tela(saida, 2));
            Assert.Contains("1. NOTICIAS", Tela(saida, 4));
            Assert.DoesNotContain("loading:", Tela(saida, 4));
            Assert.DoesNotContain("2.", Tela(saida, 4));
            Assert.Contains("== NOTICIAS ==", Tela(saida));
            Assert.Contains("1. CANAL NOTICIAS 1\n2. CANAL NOTICIAS 2", Tela(saida));
        }
    }

    [Fact]
    public void Categoria_MostraSuasSubcategorias()
    {
        using (var aparelho = new Aparelho())
        {
            var saida = aparelho.Rodar("wait; tap 2; wait");
            Assert.Contains("== CANAIS ABERTOS ==", Tela(saida));
            Assert.Contains("1. NOTICIAS\n2. VARIEDADES", Tela(saida));
        }
    }

    [Fact]
    public void Subcategoria_MostraSoSeusCanais()
    {
        using (var aparelho = new Aparelho())
        {
            // VARIEDADES, the second subcategory, has a single channel, so there is no entry 2.
            var saida = aparelho.Rodar("wait; tap 2; wait; tap 2; wait");
            Assert.Contains("== VARIEDADES ==", Tela(saida));
            Assert.Contains("1. CANAL VARIEDADES", Tela(saida));
            Assert.DoesNotContain("2.", Tela(saida));
        }
    }

    [Fact]
    public void Canal_TocaNoPlayerInternoOEnderecoAssinado()
    {
        using (var aparelho = new Aparelho())
        {
            // Tapping a channel at command 6 offers the players plus favourite and exit options.
            // The internal player then plays the server address, which carries a wmsAuthSign
            // parameter.
            var saida = aparelho.Rodar("wait; tap 2; wait; tap 1; wait; tap 1; answer Player interno; wait");
            Assert.Contains("choose: Selecione seu player favorito. | [Player interno] [MX Player] [VLC] [Chrome] [Adicionar item aos favoritos!] [Sair]", Tela(saida, 6));
            Assert.Contains("== PlayerInternoActivity ==", Tela(saida));
            Assert.Matches(@"video: http://127\.0\.0\.1:\d+/live/chave-noticias1/playlist\.m3u8\?wmsAuthSign=\S+ playing", Tela(saida));
        }
    }

    [Fact]
    public void Favoritos_AdicionaListaAbreERemove()
    {
        using (var aparelho = new Aparelho())
        {
            // Commands 6–8 add channel 2 of NOTICIAS, and 9–12 return home and open Favoritos,
            // which lists it. Commands 13–14 open its NOTICIAS list, where the chooser at 15
            // offers removal. After 16–17 remove it, the final Favoritos screen shows the
            // empty-list label.
            var saida = aparelho.Rodar("wait; tap 2; wait; tap 1; wait; tap 2; answer Adicionar item aos favoritos!; wait; back; back; tap 1; wait; tap 1; wait; tap 2; answer Remover item dos favoritos!; wait; back; back; tap 1; wait");
            Assert.Contains("toast: Item foi adicionado aos favoritos!", Tela(saida, 8));
            Assert.Contains("== Favoritos ==", Tela(saida, 12));
            Assert.Contains("1. CANAL NOTICIAS 2", Tela(saida, 12));
            Assert.Contains("== NOTICIAS ==", Tela(saida, 14));
            Assert.Contains("[Remover item dos favoritos!]", Tela(saida, 15));
            Assert.Contains("toast: Item foi removido dos favoritos!", Tela(saida, 17));
            Assert.Contains("label: Adicione seus canais favoritos!", Tela(saida));
        }
    }

    [Fact]
    public void Compartilhar_AbreOWhatsAppEContaOCompartilhamento()
    {
        using (var aparelho = new Aparelho())
        {
            // A fresh HOME starts with 5 shares to go. Command 3 opens the WhatsApp share link,
            // and the popup is gone by command 5. It reopens one lower, and AGORA NÃO closes it.
            var saida = aparelho.Rodar("wait; menu Compartilhar; press COMPARTILHAR; wait; wait; menu Compartilhar; press AGORA NÃO");
            Assert.Contains("== popup CompartilharPage ==", Tela(saida, 2));
            Assert.Contains("label: Faltam 5 compartilhamentos", Tela(saida, 2));
            Assert.Contains("opened: https://api.whatsapp.com/send?text=", Tela(saida, 3));
            Assert.DoesNotContain("== popup", Tela(saida, 5));
            Assert.Contains("label: Faltam 4 compartilhamentos", Tela(saida, 6));
            Assert.DoesNotContain("== popup", Tela(saida));
        }
    }

    [Fact]
    public void VersaoCompleta_CompartilhaEAbreOContato()
    {
        using (var aparelho = new Aparelho())
        {
            // The full-version page shows both buttons. Sharing opens WhatsApp, and the contact
            // button opens this server's contact address.
            var saida = aparelho.Rodar("wait; menu Versão completa; press Compartilhar o App; press Entre em contato (WhatsApp)");
            Assert.Contains("button: Compartilhar o App\nbutton: Entre em contato (WhatsApp)", Tela(saida, 2));
            Assert.Contains("opened: https://api.whatsapp.com/send?text=", Tela(saida, 3));
            Assert.Contains($"opened: {aparelho.Endereco}/contato", Tela(saida));
        }
    }

    [Fact]
    public void Menu_AvaliarEPoliticaAbremSeusEnderecos()
    {
        using (var aparelho = new Aparelho())
        {
            // Avaliar opens this server's store address from the config, and Política de
            // privacidade opens the privacy page.
            var saida = aparelho.Rodar("wait; menu Avaliar; menu Política de privacidade");
            Assert.Contains($"opened: {aparelho.Endereco}/loja", Tela(saida, 2));
            Assert.Contains("opened: https://privacidade.example/politica", Tela(saida));
        }
    }

    [Fact]
    public void Anuncios_VideoPremiadoAbreAPaginaEscolhida()
    {
        using (var aparelho = new Aparelho())
        {
            // With Reward1 set, search opens after the rewarded video and its toasts, with no
            // interstitial anywhere. In the Pesquisa test, the default config shows the
            // interstitial instead.
            aparelho.Versao(v => v["Reward1"] = true);
            var saida = aparelho.Rodar("wait; menu search.png; wait");
            Assert.Contains("ad: ADMOB_BANNER_ID 62dp", Tela(saida, 1));
            Assert.Contains("toast: Assista o vídeo ate o final", saida);
            Assert.Contains("toast: Feche a propaganda para continuar.", saida);
            Assert.Contains("== Pesquisa ==", Tela(saida));
            Assert.DoesNotContain("interstitial:", saida);
        }
    }

    [Fact]
    public void Push_MostraANotificacaoERegistraOToken()
    {
        using (var aparelho = new Aparelho())
        {
            // A bare push at command 1 shows nothing. A push with title | body shows notification
            // 1, and token makes the token service log a refresh.
            var saida = aparelho.Rodar("push; push Jogo hoje | Assista às 21h; token");
            Assert.DoesNotContain("! ", Tela(saida, 1));
            Assert.DoesNotContain("notification", Tela(saida, 1));
            Assert.Contains("notification 1: Jogo hoje | Assista às 21h", Tela(saida, 2));
            Assert.Contains("D/MyFirebaseIIDService: Refreshed token received.", saida);
        }
    }

    [Fact]
    public void FerramentaDeRede_InstaladaMostraOAviso()
    {
        using (var aparelho = new Aparelho())
        {
            // The script is empty, so only startup output is checked: with HttpCanary among the
            // installed packages, the warning dialog appears.
            var saida = aparelho.Rodar("", "com.guoshi.httpcanary");
            Assert.Contains("dialog: Atenção | Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: HttpCanary |", saida);
        }
    }
}
