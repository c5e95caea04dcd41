// Stand-in of Xamarin.Forms' Android platform: Forms.Init with the platform services, and the
// renderer base types that the app's renderers derive from.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;
using AContext = Android.Content.Context;
using ADevice = Android.Stub.Device;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static AContext Context { get; private set; }

        public static void Init(AContext activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new Info();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class Info : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class Ticker : Internals.Ticker
        {
            Timer relogio;
            protected override void EnableTimer() => relogio = new Timer(_ => ADevice.Post(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() => relogio?.Dispose();
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != ADevice.MainThread;
            /// <summary>
            /// Always Light in this stub, while Xamarin.Forms reports the theme the device is set
            /// to.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => ADevice.Post(action);
            public Internals.Ticker CreateTicker() => new Ticker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
            }
            /// <summary>
            /// Every named size is 14 in this stub, whereas Xamarin.Forms on Android picks a size
            /// for each NamedSize value.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// The cancellation token is ignored in this stub, unlike Xamarin.Forms, which passes
            /// it to the download.
            /// </summary>
            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                await new HttpClient().GetStreamAsync(uri).ConfigureAwait(false);
            /// <summary>
            /// Throws in this stub, where Xamarin.Forms returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri)
            {
                var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri));
                intent.SetFlags(Android.Content.ActivityFlags.NewTask);
                Context.StartActivity(intent);
            }
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer relogio = null;
                relogio = new Timer(_ => ADevice.Post(() =>
                {
                    if (!callback())
                        relogio.Dispose();
                }), null, interval, interval);
            }
            public void QuitApplication() { }
            /// <summary>
            /// Always 100 by 40 in this stub, whatever the view and constraints, while
            /// Xamarin.Forms measures the view's native control.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>Lets the platform hand an element to a renderer and read its native view.</summary>
    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
        global::Android.Views.View View { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(AContext context) : base(context) { }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        public global::Android.Views.View View => Control;

        public void SetElement(VisualElement element)
        {
            var antigo = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(antigo, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

        protected void SetNativeControl(TNativeView control) => Control = control;
    }
}
