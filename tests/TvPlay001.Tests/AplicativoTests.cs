/*
 * Starts the app inside the test process through the stub device, not the launcher, and drives it
 * through the dependency service, the current-activity tracker and the activity's ad callbacks.
 * Each test calls Iniciar, which sets HOME, an empty installed-package list and a version address,
 * launches MainActivity and pumps the device for a second so startup work runs. Configurar and the
 * environment are static process state, so each test sets what it needs before launching. Dispose
 * removes the temporary HOME.
 */
using System;
using System.IO;
using System.Linq;
using Device = Android.Stub.Device;
using Plugin.CurrentActivity;
using TvPlay001.Classes;
using TvPlay001.Controles;
using TvPlay001.Droid;
using TvPlay001.Droid.Renderer;
using TvPlay001.Models;
using Xamarin.Forms;
using Xunit;

/// <summary>The app started in this process as the launcher starts it, on a temporary HOME.</summary>
public class AplicativoTests : IDisposable
{
    readonly string home = Path.Combine(Path.GetTempPath(), "tvplay-" + Guid.NewGuid().ToString("N"));

    MainActivity Iniciar()
    {
        Environment.SetEnvironmentVariable("HOME", home);
        Environment.SetEnvironmentVariable("ANDROID_PACKAGES", "");
        // The tests get no server answer on this local port, so startup has only what is stored
        // under HOME.
        Configurar.URLVersao = "http://127.0.0.1:9/versao.json";
        var atividade = (MainActivity)Device.Launch(typeof(MainActivity).Assembly);
        Device.Pump(TimeSpan.FromSeconds(1));
        return atividade;
    }

    [Fact]
    public void Inicio_MostraAsCategoriasGuardadasEAcompanhaAAtividadeAtual()
    {
        // Seeds the database at the path the app reads under the same HOME that Iniciar sets; it
        // has to happen before launch so the home screen is built from these rows.
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Configurar.LocalLiteDBPath = Path.Combine(home, "Documents", "TvPlay001.db");
        using (var repositorio = new TvPlay001.Repositorio.Categoria())
            repositorio.InsertAll(new[] { new Category { Id = "2", Name = "B" }, new Category { Id = "1", Name = "A" } }.ToList());

        var atividade = Iniciar();
        // The rows go in as B then A and come out as A then B after FAVORITOS, below the banner
        // line. Carriage returns are dropped so the check doesn't depend on line endings.
        Assert.Contains("ad: ADMOB_BANNER_ID 62dp\n1. FAVORITOS\n2. A\n3. B", Device.Screen().Replace("\r", ""));
        Assert.IsType<Teste>(DependencyService.Get<ITeste>());
        Assert.Same(atividade, CrossCurrentActivity.Current.Activity);

        // Playing with the internal-player package opens PlayerInternoActivity. Finishing it has
        // to hand the current activity back to the main one.
        DependencyService.Get<ITeste>().Init(new PlayerPath { Pacote = "com.iptvplay.interno", URL = "http://127.0.0.1:9/x.m3u8" });
        Assert.IsType<PlayerInternoActivity>(CrossCurrentActivity.Current.Activity);
        CrossCurrentActivity.Current.Activity.Finish();
        Assert.Same(atividade, CrossCurrentActivity.Current.Activity);
    }

    [Fact]
    public void PlayerInterno_PausaQuandoOutraAtividadeFicaNaFrenteEVoltaATocar()
    {
        using (var aparelho = new Aparelho())
        {
            Iniciar();
            // Aparelho is used only for its local server, so the player gets an address that
            // answers.
            DependencyService.Get<ITeste>().Init(new PlayerPath { Pacote = "com.iptvplay.interno", URL = aparelho.Endereco + "/lista.json" });
            var player = CrossCurrentActivity.Current.Activity;
            Device.Pump(TimeSpan.FromSeconds(1));
            Assert.EndsWith("playing", player.Screen().Last());

            // Bringing another activity to the front pauses the player, and finishing that
            // activity resumes playback.
            player.StartActivity(new Android.Content.Intent(player, typeof(MainActivity2)));
            Assert.EndsWith("paused", player.Screen().Last());
            CrossCurrentActivity.Current.Activity.Finish();
            Assert.EndsWith("playing", player.Screen().Last());
        }
    }

    [Fact]
    public void Compartilhamento_LinkEEmailEntregamUmaIntencaoDeEnvio()
    {
        Iniciar();
        // Drops events from startup so the expected list holds only the two send intents.
        Device.Events.Clear();
        DependencyService.Get<ITeste>().ShareLink("TvPlay Online", "Baixe o app", "http://loja");
        DependencyService.Get<ITeste>().ShareEmail("TvPlay Online", "Dúvidas e sugestões: ");
        Assert.Equal(new[]
        {
            "started: android.intent.action.SEND text/plain android.intent.extra.TEXT=Baixe o app - http://loja android.intent.extra.SUBJECT=TvPlay Online",
            "started: android.intent.action.SEND message/rfc822 android.intent.extra.EMAIL=suporte@tvplay.example android.intent.extra.SUBJECT=TvPlay Online android.intent.extra.TEXT=Dúvidas e sugestões: ",
        }, Device.Events);
    }

    [Fact]
    public void VideoPremiado_AbreAPaginaDePaginaRewardSoComRecompensa()
    {
        var atividade = Iniciar();
        var navegacao = Application.Current.MainPage.Navigation;
        // A page is set, but OnRewarded was never called, so closing the ad leaves only the root
        // page on the stack.
        Configurar.PaginaReward = 2;
        atividade.OnRewardedVideoAdClosed();
        Assert.Single(navegacao.NavigationStack);

        var paginas = new (object objeto, Type pagina)[]
        {
            (null, typeof(TvPlay001.Views.PesquisaPage)),
            (null, typeof(TvPlay001.Views.VersaoCompletaPage)),
            (new Category { Id = "1", Name = "A" }, typeof(TvPlay001.Views.ItemDetailPage)),
            (null, typeof(TvPlay001.Views.FavoritoPage)),
            (new SubCategory { Id = "11", Name = "S" }, typeof(TvPlay001.Views.VideosPage)),
        };
        // PaginaReward values 1 to 5 map in order to the table's pages. Each pass grants the
        // reward, closes the ad, pumps 100 ms for navigation and checks the top page. It then pops
        // that page so the next pass starts from the root.
        for (var i = 0; i < paginas.Length; i++)
        {
            Configurar.PaginaReward = i + 1;
            Configurar.ObjetoPaginaReward = paginas[i].objeto;
            atividade.OnRewarded(null);
            atividade.OnRewardedVideoAdClosed();
            Device.Pump(TimeSpan.FromMilliseconds(100));
            Assert.IsType(paginas[i].pagina, navegacao.NavigationStack.Last());
            navegacao.PopAsync();
        }
    }

    public void Dispose()
    {
        // If the folder was never created, Delete throws DirectoryNotFoundException, an
        // IOException, and that is ignored.
        try { Directory.Delete(home, true); } catch (IOException) { }
    }
}
