// Stand-in of the Android device: activity stack and lifecycle, installed apps, network state,
// dialogs, toasts and notifications, and the console that shows the screen and takes commands.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Stub
{
    public static class Device
    {
        static readonly BlockingCollection<Action> fila = new BlockingCollection<Action>();
        static readonly string[] ordem = { "loading:", "video:", "alert:", "choose:", "input:", "dialog:", "interstitial:", "toast:", "started:", "opened:", "notification" };

        static int pedidos;

        /// <summary>Counts the app's HTTP requests in flight, so that `wait` waits for them too.</summary>
        class Rede : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this);
            }
            public void OnNext(KeyValuePair<string, object> evento)
            {
                if (evento.Key == "System.Net.Http.Request")
                    Interlocked.Increment(ref pedidos);
                else if (evento.Key == "System.Net.Http.Response")
                    Interlocked.Decrement(ref pedidos);
            }
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        static Device() => DiagnosticListener.AllListeners.Subscribe(new Rede());

        public static Thread MainThread { get; private set; }
        public static bool Online { get; set; } = true;
        public static Application Application { get; private set; }
        public static readonly List<Activity> Activities = new List<Activity>();
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static readonly List<string> Events = new List<string>();
        public static readonly SortedDictionary<int, string> Notifications = new SortedDictionary<int, string>();
        /// <summary>Lines that other stand-ins put on the screen (loading, Forms dialogs...).</summary>
        public static readonly List<Func<IEnumerable<string>>> Overlays = new List<Func<IEnumerable<string>>>();
        /// <summary>Console commands that other stand-ins answer: (command, argument) → handled.</summary>
        public static readonly List<Func<string, string, bool>> Commands = new List<Func<string, string, bool>>();
        public static event Action Tick;

        public static IList<string> Packages =>
            (Environment.GetEnvironmentVariable("ANDROID_PACKAGES") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).ToList();

        class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Device.Post(() => d(state));
        }

        /// <summary>Starts the app as the launcher does: the [Application] class, then the MainLauncher activity.</summary>
        public static Activity Launch(Assembly app)
        {
            MainThread = Thread.CurrentThread;
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            SynchronizationContext.SetSynchronizationContext(new MainContext());
            Activities.Clear(); Dialogs.Clear(); Overlays.Clear(); Commands.Clear(); Tick = null;
            var tipo = app.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
            Application = (Application)Activator.CreateInstance(tipo, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            Application.OnCreate();
            var principal = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Application.StartActivity(new Intent(Application, principal));
            return Activities.Last();
        }

        public static void Post(Action action) => fila.Add(action);

        public static void Event(string line)
        {
            lock (Events) Events.Add(line);
        }

        /// <summary>Runs what is queued for the main thread; true when something ran.</summary>
        public static bool RunPending()
        {
            var algum = false;
            while (fila.TryTake(out var acao))
            {
                algum = true;
                try { acao(); }
                catch (Exception e) { Console.Error.WriteLine(e); }
            }
            try { Tick?.Invoke(); }
            catch (Exception e) { Console.Error.WriteLine(e); }
            return algum;
        }

        /// <summary>Runs the main thread's queue for the given time.</summary>
        public static void Pump(TimeSpan tempo)
        {
            var fim = DateTime.Now + tempo;
            do { RunPending(); Thread.Sleep(20); } while (DateTime.Now < fim);
            RunPending();
        }

        internal static void Lifecycle(Action<Application.IActivityLifecycleCallbacks> chamada)
        {
            foreach (var c in Application?.Callbacks.ToList() ?? new List<Application.IActivityLifecycleCallbacks>())
                chamada(c);
        }

        public static void StartActivity(Intent intent)
        {
            if (intent.Component != null)
            {
                var topo = Activities.LastOrDefault();
                var atributo = intent.Component.GetCustomAttribute<ActivityAttribute>();
                // A SingleTop activity already on top is left as it is and gets no OnNewIntent
                // call, unlike Android, which delivers the new intent to it.
                if (atributo?.LaunchMode == Android.Content.PM.LaunchMode.SingleTop && topo?.GetType() == intent.Component)
                    return;
                var nova = (Activity)Activator.CreateInstance(intent.Component);
                nova.Intent = intent;
                topo?.Pause();
                Activities.Add(nova);
                nova.Create(null);
                nova.Start();
                nova.Resume();
                topo?.Stop();
                return;
            }
            var alvo = intent.Action == Intent.ActionChooser ? (Intent)intent.Extra(Intent.ExtraIntent) : intent;
            if (alvo.Package != null)
            {
                if (!Packages.Contains(alvo.Package))
                    throw new ActivityNotFoundException("No Activity found to handle " + alvo);
            }
            else if (alvo.Action == Intent.ActionView && alvo.Type == null && (alvo.Data?.Scheme == "http" || alvo.Data?.Scheme == "https"))
            {
                Event("opened: " + alvo.Data);
                return;
            }
            else if (!alvo.Action.StartsWith("android.intent.action.") && !Packages.Any(p => alvo.Action.StartsWith(p + ".")))
                throw new ActivityNotFoundException("No Activity found to handle " + alvo);
            Event("started: " + alvo);
        }

        internal static void Finish(Activity activity)
        {
            var topo = Activities.LastOrDefault() == activity;
            if (!Activities.Remove(activity))
                return;
            activity.Pause();
            if (topo && Activities.Count > 0)
            {
                Activities.Last().Restart();
                Activities.Last().Resume();
            }
            activity.Stop();
            activity.Destroy();
        }

        /// <summary>Inflates Resources/layout/&lt;name&gt;.axml of the app, the name found through its Resource.Layout fields.</summary>
        public static List<View> Inflate(Context context, int layout)
        {
            var nome = Field(context, "Layout", layout)
                ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + layout.ToString("x"));
            XNamespace android = "http://schemas.android.com/apk/res/android";
            var xml = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", nome + ".axml"));
            var views = new List<View>();
            // Every element becomes a flat entry in one list. VideoView and ProgressBar get their
            // own classes, and all other elements, layouts included, become plain Views with no
            // parent or children, unlike Android's inflated view tree.
            foreach (var elemento in xml.Descendants())
            {
                View view;
                switch (elemento.Name.LocalName)
                {
                    case "VideoView": view = new VideoView(context); break;
                    case "ProgressBar": view = new ProgressBar(context); break;
                    default: view = new View(context); break;
                }
                var id = (string)elemento.Attribute(android + "id");
                if (id != null && id.StartsWith("@+id/"))
                    view.Id = (int)ResourceClass(context).GetNestedType("Id").GetField(id.Substring(5)).GetValue(null);
                views.Add(view);
            }
            return views;
        }

        internal static Type ResourceClass(Context context) =>
            context.GetType().Assembly.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);

        internal static string Field(Context context, string grupo, int valor) =>
            ResourceClass(context).GetNestedType(grupo)?.GetFields().FirstOrDefault(f => (int)f.GetValue(null) == valor)?.Name;

        public static string Screen()
        {
            var linhas = new List<string>();
            var topo = Activities.LastOrDefault();
            if (topo != null)
                linhas.AddRange(topo.Screen());
            var extra = new List<string>();
            foreach (var overlay in Overlays.ToList())
                extra.AddRange(overlay());
            extra.AddRange(Dialogs.Select(d => d.ToString()));
            lock (Events) extra.AddRange(Events);
            extra.AddRange(Notifications.Select(n => $"notification {n.Key}: {n.Value}"));
            linhas.AddRange(extra.OrderBy(l => Array.FindIndex(ordem, p => l.StartsWith(p))));
            return string.Join(Environment.NewLine, linhas);
        }

        static bool Command(string linha)
        {
            var partes = linha.Trim().Split(new[] { ' ' }, 2);
            var comando = partes[0];
            var argumento = partes.Length > 1 ? partes[1].Trim() : "";
            switch (comando)
            {
                case "network":
                    Online = argumento == "on";
                    return true;
                case "answer":
                    var dialogo = Dialogs.OfType<AlertDialog>().FirstOrDefault(d => d.HasButton(argumento));
                    if (dialogo != null)
                    {
                        dialogo.Press(argumento);
                        return true;
                    }
                    break;
                case "back":
                    if (Dialogs.Count > 0)
                    {
                        Dialogs.Last().Dismiss();
                        return true;
                    }
                    break;
            }
            foreach (var tratador in Commands.ToList())
                if (tratador(comando, argumento))
                    return true;
            if (comando == "back" && Activities.Count > 0)
            {
                Activities.Last().OnBackPressed();
                return true;
            }
            return false;
        }

        /// <summary>The console: prints the screen after each command and whenever it changes.</summary>
        public static void Loop(TextReader input, TextWriter output)
        {
            var comandos = new BlockingCollection<string>();
            new Thread(() =>
            {
                string l;
                while ((l = input.ReadLine()) != null)
                    comandos.Add(l);
                comandos.CompleteAdding();
            }) { IsBackground = true }.Start();

            string ultima = null;
            bool Mostrar(bool sempre)
            {
                var algum = RunPending();
                string tela;
                try { tela = Screen(); }
                catch (Exception) { return true; }
                bool eventos;
                lock (Events) eventos = Events.Count > 0;
                var semEventos = tela;
                if (eventos)
                {
                    lock (Events) Events.Clear();
                    semEventos = Screen();
                }
                if (sempre || eventos || semEventos != ultima)
                {
                    output.WriteLine(tela);
                    output.WriteLine();
                    output.Flush();
                    algum |= semEventos != ultima || eventos;
                    ultima = semEventos;
                }
                return algum;
            }

            Mostrar(true);
            while (true)
            {
                if (!comandos.TryTake(out var linha, 100))
                {
                    if (comandos.IsCompleted)
                        break;
                    Mostrar(false);
                    continue;
                }
                if (string.IsNullOrWhiteSpace(linha))
                    continue;
                output.WriteLine("> " + linha);
                if (linha.Trim() == "quit")
                    break;
                if (linha.Trim() == "wait")
                {
                    var inicio = DateTime.Now;
                    var mudou = DateTime.Now;
                    while (DateTime.Now - mudou < TimeSpan.FromSeconds(1) && DateTime.Now - inicio < TimeSpan.FromSeconds(30))
                    {
                        Thread.Sleep(100);
                        if (Mostrar(false) || ultima.Contains("loading:") || pedidos > 0)
                            mudou = DateTime.Now;
                    }
                    Mostrar(true);
                    continue;
                }
                try
                {
                    if (!Command(linha))
                        output.WriteLine("? " + linha);
                }
                catch (Exception e)
                {
                    output.WriteLine("! " + e.Message);
                }
                Mostrar(true);
            }
            output.Flush();
        }
    }
}
