// Stand-in of FormsAppCompatActivity: shows the application's pages (and the popups on top of
// them) on the device's screen, sends start and appearing as Android does, and answers alerts,
// action sheets and prompts, taps, menus, buttons, entries and the search bar from the console.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Android.OS;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;
using ADevice = Android.Stub.Device;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        static readonly ConditionalWeakTable<Element, IVisualElementRenderer> renderers = new ConditionalWeakTable<Element, IVisualElementRenderer>();
        static readonly ConditionalWeakTable<object, object> vigiadas = new ConditionalWeakTable<object, object>();
        readonly List<object> dialogos = new List<object>();
        Application aplicacao;
        Page mostrada;
        bool iniciada, parada;

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            foreach (var layout in new[] { TabLayoutResource, ToolbarResource }.Where(l => l != 0))
                ADevice.Inflate(this, layout);
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Application application)
        {
            aplicacao = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => Mostrar(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => Mostrar(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (p, a) => Mostrar(a));
            ADevice.Tick += Atualizar;
            ADevice.Commands.Add(Comando);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!iniciada)
                aplicacao?.SendStart();
            else
                aplicacao?.SendResume();
            iniciada = true;
            parada = false;
            Atualizar();
        }

        protected override void OnStop()
        {
            base.OnStop();
            parada = true;
            aplicacao?.SendSleep();
        }

        /// <summary>Android builds a dialog only on a thread with a looper: here, the main thread.</summary>
        void Mostrar(object dialogo)
        {
            NaThreadPrincipal("Can't create handler inside thread that has not called Looper.prepare()");
            lock (dialogos) dialogos.Add(dialogo);
        }

        static void NaThreadPrincipal(string erro)
        {
            if (Thread.CurrentThread != ADevice.MainThread)
                throw new InvalidOperationException(erro);
        }

        /// <summary>
        /// Does nothing in this stub, while Xamarin.Forms' activity sets the window's status bar to
        /// the given color.
        /// </summary>
        public void SetStatusBarColor(global::Android.Graphics.Color color) { }

        /// <summary>
        /// Back only pops a navigation stack deeper than one page in this stub, while Xamarin.Forms
        /// first offers it to the page's OnBackButtonPressed and, when nothing handles it, lets the
        /// activity close.
        /// </summary>
        public override void OnBackPressed()
        {
            if (aplicacao?.MainPage is NavigationPage nav && nav.StackDepth > 1)
                nav.PopAsync();
        }

        Page Atual => aplicacao?.MainPage is NavigationPage nav ? nav.CurrentPage : aplicacao?.MainPage;

        IEnumerable<Page> Paginas()
        {
            if (aplicacao?.MainPage is NavigationPage nav)
            {
                yield return nav;
                foreach (var p in nav.Navigation.NavigationStack)
                    yield return p;
            }
            else if (aplicacao?.MainPage != null)
                yield return aplicacao.MainPage;
            foreach (var popup in PopupNavigation.Instance.PopupStack)
                yield return popup;
        }

        /// <summary>
        /// Enables every page shown, and sends appearing to the page that comes to the top. A list
        /// shown whose items change off the main thread fails as Android's adapter does.
        /// </summary>
        void Atualizar()
        {
            foreach (var pagina in Paginas().ToList())
                ((IVisualElementController)pagina).IsPlatformEnabled = true;
            foreach (var lista in Paginas().SelectMany(Visiveis).OfType<ListView>().ToList())
                if (lista.ItemsSource is INotifyCollectionChanged itens && !vigiadas.TryGetValue(itens, out _))
                {
                    vigiadas.Add(itens, null);
                    itens.CollectionChanged += (s, e) => NaThreadPrincipal("The content of the adapter has changed but ListView did not receive a notification. Make sure the content of your adapter is not modified from a background thread, but only from the UI thread.");
                }
            var atual = Atual;
            if (!iniciada || parada || atual == mostrada)
                return;
            mostrada?.SendDisappearing();
            mostrada = atual;
            mostrada?.SendAppearing();
        }

        static string Nome(Element elemento)
        {
            for (var e = elemento; e != null; e = e.Parent)
                if (e is Page pagina)
                    return pagina.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                        .FirstOrDefault(f => f.GetValue(pagina) == elemento)?.Name;
            return null;
        }

        IEnumerable<Element> Elementos(Element elemento)
        {
            if (elemento == null || (elemento is VisualElement visual && !visual.IsVisible))
                yield break;
            yield return elemento;
            if (elemento is ListView)
                yield break;
            foreach (var filho in ((IElementController)elemento).LogicalChildren.ToList())
                foreach (var e in Elementos(filho))
                    yield return e;
        }

        IEnumerable<Element> Visiveis(Page pagina) =>
            Elementos(NavigationPage.GetTitleView(pagina)).Concat(Elementos(pagina));

        IEnumerable<string> Linhas(Page pagina)
        {
            foreach (var elemento in Visiveis(pagina))
            {
                if (Registrar.Registered.GetHandlerType(elemento.GetType()) is Type tipo)
                {
                    if (!renderers.TryGetValue(elemento, out var renderer))
                    {
                        renderer = (IVisualElementRenderer)Activator.CreateInstance(tipo, this);
                        renderers.Add(elemento, renderer);
                        renderer.SetElement((VisualElement)elemento);
                    }
                    if (renderer.View?.ScreenLine != null)
                        yield return $"{renderer.View.ScreenLine} {((VisualElement)elemento).HeightRequest}dp";
                }
                else if (elemento is Label label && !string.IsNullOrEmpty(label.Text))
                    yield return "label: " + label.Text;
                else if (elemento is Entry entry)
                    yield return $"entry {Nome(entry)}: {entry.Text} ({entry.Placeholder})";
                else if (elemento is SearchBar busca)
                    yield return $"entry {Nome(busca)}: {busca.Text} ({busca.Placeholder})";
                else if (elemento is Button botao)
                    yield return "button: " + botao.Text;
                else if (elemento is ListView lista && lista.ItemsSource != null)
                {
                    var n = 0;
                    foreach (var item in lista.ItemsSource.Cast<object>().ToList())
                    {
                        var celula = (Cell)lista.ItemTemplate.CreateContent();
                        celula.BindingContext = item;
                        var texto = Elementos(((ViewCell)celula).View).OfType<Label>().FirstOrDefault()?.Text;
                        yield return $"{++n}. {texto}";
                    }
                }
            }
        }

        public override IEnumerable<string> Screen()
        {
            var pagina = Atual;
            if (pagina == null)
                return base.Screen();
            var linhas = new List<string> { $"== {(string.IsNullOrEmpty(pagina.Title) ? base.Screen().First().Trim('=', ' ') : pagina.Title)} ==" };
            if (pagina.ToolbarItems.Count > 0)
                linhas.Add("menu: " + string.Join(" | ", pagina.ToolbarItems.Select(Texto)));
            linhas.AddRange(Linhas(pagina));
            foreach (var popup in PopupNavigation.Instance.PopupStack.ToList())
            {
                linhas.Add($"== popup {popup.Title ?? popup.GetType().Name} ==");
                linhas.AddRange(Linhas(popup));
            }
            lock (dialogos)
                foreach (var dialogo in dialogos)
                {
                    if (dialogo is AlertArguments alerta)
                        linhas.Add($"alert: {alerta.Title} | {alerta.Message} |" + (alerta.Accept == null ? "" : $" [{alerta.Accept}]") + $" [{alerta.Cancel}]");
                    else if (dialogo is ActionSheetArguments escolha)
                        linhas.Add($"choose: {escolha.Title} |" + string.Concat(escolha.Buttons.Select(b => $" [{b}]")) + $" [{escolha.Cancel}]");
                    else if (dialogo is PromptArguments pedido)
                        linhas.Add($"input: {pedido.Title} | {pedido.Message} | ({pedido.Placeholder}) | [{pedido.Accept}] [{pedido.Cancel}]");
                }
            return linhas;
        }

        static string Texto(ToolbarItem item) => item.Text ?? (item.IconImageSource as FileImageSource)?.File;

        Page Frente => (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Atual;

        bool Comando(string comando, string argumento)
        {
            if (ADevice.Activities.LastOrDefault() != this)
                return false;
            switch (comando)
            {
                case "answer":
                case "input":
                case "back":
                    object dialogo;
                    lock (dialogos)
                    {
                        dialogo = dialogos.FirstOrDefault(d => comando != "answer"
                            || (d is AlertArguments a && (a.Accept == argumento || a.Cancel == argumento))
                            || (d is ActionSheetArguments s && (s.Buttons.Contains(argumento) || s.Cancel == argumento)));
                        if (comando == "input" && !(dialogo is PromptArguments))
                            dialogo = null;
                        dialogos.Remove(dialogo);
                    }
                    if (dialogo is AlertArguments alerta)
                        alerta.SetResult(comando == "answer" && alerta.Accept == argumento);
                    else if (dialogo is ActionSheetArguments escolha)
                        escolha.SetResult(comando == "answer" ? argumento : escolha.Cancel);
                    else if (dialogo is PromptArguments pedido)
                        pedido.SetResult(comando == "input" ? argumento : null);
                    else if (comando == "back" && PopupNavigation.Instance.PopupStack.Count > 0)
                        PopupNavigation.Instance.PopAsync();
                    else
                        return false;
                    return true;
                case "tap":
                    Visiveis(Frente).OfType<ListView>().First().NotifyRowTapped(int.Parse(argumento) - 1, null);
                    return true;
                case "menu":
                    ((IMenuItemController)Atual.ToolbarItems.First(t => Texto(t) == argumento)).Activate();
                    return true;
                case "press":
                    ((IButtonController)Visiveis(Frente).OfType<Button>().First(b => b.Text == argumento)).SendClicked();
                    return true;
                case "type":
                    var partes = argumento.Split(new[] { ' ' }, 2);
                    var campo = Visiveis(Frente).OfType<InputView>().Cast<Element>().Concat(Visiveis(Frente).OfType<SearchBar>()).First(e => Nome(e) == partes[0]);
                    campo.SetValue(campo is SearchBar ? SearchBar.TextProperty : InputView.TextProperty, partes.Length > 1 ? partes[1] : "");
                    return true;
                case "search":
                    var barra = Visiveis(Frente).OfType<SearchBar>().First();
                    barra.Text = argumento;
                    ((ISearchBarController)barra).OnSearchButtonPressed();
                    return true;
            }
            return false;
        }
    }
}
