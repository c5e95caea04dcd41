// Stand-in of the smaller Android namespaces the app names: OS, Runtime, Views, Widget, Media,
// Net, Util, Graphics, Provider and the support library's activities.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.Content;
using Android.Stub;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, object> valores = new Dictionary<string, object>();
        public void PutBoolean(string key, bool value) => valores[key] = value;
    }

    public enum BuildVersionCodes { Lollipop = 21, O = 26, P = 28 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// SdkInt is fixed at P (28) in this stub, unlike Android, where it reports the API
            /// level of the device running the app.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public static class Looper
    {
        /// <summary>Runs the main thread: here, the console of the device.</summary>
        public static void Loop() => Device.Loop(Console.In, Console.Out);
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum WindowManagerFlags { Fullscreen = 1024 }

    [Flags]
    public enum StatusBarVisibility { Visible = 0 }

    [Flags]
    public enum SystemUiFlags { LayoutStable = 256, LayoutFullscreen = 1024 }

    public class View
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        /// <summary>What the view shows on the console screen, or null.</summary>
        public virtual string ScreenLine => null;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
    }

    public class Window
    {
        public WindowManagerFlags Flags { get; private set; }
        public View DecorView { get; } = new View(null);
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }
}

namespace Android.Widget
{
    using Android.Media;
    using Android.Views;

    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        readonly string texto;
        Toast(string text) { texto = text; }
        /// <summary>
        /// MakeText ignores the context and the duration in this stub, while Android uses the
        /// duration to choose how long the toast stays on screen.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Device.Event("toast: " + texto);
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
    }

    public class MediaController : View
    {
        public MediaController(Context context) : base(context) { }
        public void SetAnchorView(View view) { }
    }

    /// <summary>
    /// Fetches its address with its headers: a 2xx answer is played, anything else is an error.
    /// Pause pauses a playing video, and Start plays it again.
    /// </summary>
    public class VideoView : View
    {
        Android.Net.Uri endereco;
        IDictionary<string, string> cabecalhos;
        MediaPlayer.IOnPreparedListener preparado;
        MediaPlayer.IOnErrorListener erro;
        string estado;

        public VideoView(Context context) : base(context) { }

        public void SetVideoURI(Android.Net.Uri uri, IDictionary<string, string> headers)
        {
            endereco = uri;
            cabecalhos = headers;
        }
        /// <summary>
        /// SetMediaController does nothing in this stub, so no playback controls appear, unlike
        /// Android's VideoView, which attaches the controller to itself.
        /// </summary>
        public void SetMediaController(MediaController controller) { }
        public void SetOnPreparedListener(MediaPlayer.IOnPreparedListener listener) => preparado = listener;
        public void SetOnErrorListener(MediaPlayer.IOnErrorListener listener) => erro = listener;

        public void Pause()
        {
            if (estado == "playing")
                estado = "paused";
        }

        public async void Start()
        {
            if (estado == "paused")
                estado = "playing";
            if (estado != null)
                return;
            estado = "";
            int status;
            try
            {
                using (var cliente = new HttpClient())
                {
                    var pedido = new HttpRequestMessage(HttpMethod.Get, endereco.ToString());
                    foreach (var cabecalho in cabecalhos)
                        pedido.Headers.TryAddWithoutValidation(cabecalho.Key, cabecalho.Value);
                    status = (int)(await cliente.SendAsync(pedido).ConfigureAwait(false)).StatusCode;
                }
            }
            catch (Exception)
            {
                status = 0;
            }
            Device.Post(() =>
            {
                if (status >= 200 && status < 300)
                {
                    estado = "playing";
                    preparado?.OnPrepared(new MediaPlayer());
                }
                else
                {
                    estado = "error";
                    // The extra given to OnError is the HTTP status, or 0 when the request threw,
                    // while Android passes a player-specific extra code.
                    erro?.OnError(new MediaPlayer(), MediaError.Unknown, status);
                }
            });
        }

        public override string ScreenLine => $"video: {endereco} {estado}".TrimEnd();
    }
}

namespace Android.Media
{
    public enum MediaError { Unknown = 1 }

    public class MediaPlayer
    {
        public interface IOnPreparedListener
        {
            void OnPrepared(MediaPlayer mp);
        }

        public interface IOnErrorListener
        {
            bool OnError(MediaPlayer mp, MediaError what, int extra);
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string texto;
        Uri(string text) { texto = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme => texto.Contains(":") ? texto.Substring(0, texto.IndexOf(':')) : null;
        public Uri NormalizeScheme() => Scheme == null ? this : new Uri(Scheme.ToLowerInvariant() + texto.Substring(Scheme.Length));
        public override string ToString() => texto;
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Returns 0 in this stub, whereas Android's Log.d gives the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg)
        {
            Console.Error.WriteLine($"D/{tag}: {msg}");
            return 0;
        }
    }

    public class DisplayMetrics
    {
        public int HeightPixels { get; set; } = 1920;
        public int WidthPixels { get; set; } = 1080;
        public float Density { get; set; } = 3;
    }

    public class TypedValue : IDisposable
    {
        public int Data { get; set; }
        public void Dispose() { }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb) { ToArgb = argb; }
        public int ToArgb { get; }
        public static Color Transparent => new Color(0);
    }

    public class Bitmap { }

    public static class BitmapFactory
    {
        /// <summary>
        /// Gives a new empty Bitmap for any id in this stub, while Android decodes the resource
        /// image and returns null when it cannot.
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => new Bitmap();
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable { }
}

namespace Android.Provider
{
    public static class Settings { }
}

namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity { }
}

namespace Android.Support.V7.App
{
    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity { }
}
