// Stand-ins of Acr.UserDialogs (loading dialogs: each Loading call shows its own until its Hide,
// ShowLoading/HideLoading share one), Xam.Plugin.Connectivity (the device's network state),
// XF.Material (an input dialog on the console) and Plugin.CurrentActivity.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Stub;

namespace Acr.UserDialogs
{
    public interface IProgressDialog
    {
        void Hide();
    }

    public interface IUserDialogs
    {
        IProgressDialog Loading(string title = null);
        void ShowLoading(string title = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        class Carregando : IProgressDialog
        {
            public string Titulo;

            public void Hide()
            {
                lock (abertos) abertos.Remove(this);
            }
        }

        class Dialogos : IUserDialogs
        {
            IProgressDialog carregando;

            public IProgressDialog Loading(string title = null)
            {
                var dialogo = new Carregando { Titulo = title ?? "" };
                lock (abertos) abertos.Add(dialogo);
                return dialogo;
            }

            public void ShowLoading(string title = null) => carregando = carregando ?? Loading(title);

            public void HideLoading()
            {
                carregando?.Hide();
                carregando = null;
            }
        }

        static readonly List<Carregando> abertos = new List<Carregando>();

        public static IUserDialogs Instance { get; } = new Dialogos();

        public static void Init(Activity activity) => Device.Overlays.Add(() =>
        {
            lock (abertos) return abertos.ConvertAll(d => "loading: " + d.Titulo);
        });
    }
}

namespace Plugin.Connectivity
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }

    public static class CrossConnectivity
    {
        class Conectividade : IConnectivity
        {
            public bool IsConnected => Device.Online;
        }

        public static IConnectivity Current { get; } = new Conectividade();
    }
}

namespace XF.Material.Forms.UI.Dialogs
{
    public class MaterialDialog
    {
        internal static readonly List<KeyValuePair<string, TaskCompletionSource<string>>> Abertos = new List<KeyValuePair<string, TaskCompletionSource<string>>>();

        public static MaterialDialog Instance { get; } = new MaterialDialog();

        public Task<string> InputAsync(string title = null, string message = null, string inputText = null, string inputPlaceholder = "Enter input", string confirmingText = "Ok", string dismissiveText = "Cancel")
        {
            var resultado = new TaskCompletionSource<string>();
            lock (Abertos)
                Abertos.Add(new KeyValuePair<string, TaskCompletionSource<string>>($"input: {title} | {message} | ({inputPlaceholder}) | [{confirmingText}] [{dismissiveText}]", resultado));
            return resultado.Task;
        }
    }
}

namespace XF.Material.Droid
{
    using XF.Material.Forms.UI.Dialogs;

    public static class Material
    {
        public static void Init(Android.Content.Context context, Android.OS.Bundle bundle)
        {
            Device.Overlays.Add(() =>
            {
                lock (MaterialDialog.Abertos)
                    return MaterialDialog.Abertos.ConvertAll(a => a.Key);
            });
            Device.Commands.Add((comando, argumento) =>
            {
                if (comando != "input" && comando != "back")
                    return false;
                TaskCompletionSource<string> aberto;
                lock (MaterialDialog.Abertos)
                {
                    if (MaterialDialog.Abertos.Count == 0)
                        return false;
                    aberto = MaterialDialog.Abertos[0].Value;
                    MaterialDialog.Abertos.RemoveAt(0);
                }
                aberto.SetResult(comando == "input" ? argumento : null);
                return true;
            });
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        class AtividadeAtual : ICurrentActivity
        {
            public Activity Activity { get; set; }
            /// <summary>
            /// Init does nothing in this stub, so Activity holds only what the app assigns, while
            /// the plugin's Init registers lifecycle callbacks that keep it set to the current
            /// activity.
            /// </summary>
            public void Init(Application application) { }
        }

        public static ICurrentActivity Current { get; } = new AtividadeAtual();
    }
}
