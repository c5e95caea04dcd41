// Stand-in of Rg.Plugins.Popup: a popup page is a ContentPage shown on top of the current page,
// from a popup stack that PushAsync and PopAsync change on the main thread.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Init does nothing in this stub, while Rg.Plugins.Popup sets up its Android platform in
        /// it.
        /// </summary>
        public static void Init(Android.Content.Context context, Android.OS.Bundle bundle) { }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Animations.Base
{
    public abstract class BaseAnimation
    {
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class ScaleAnimation : BaseAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
    }
}

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public BaseAnimation Animation { get; set; }
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        readonly List<PopupPage> pilha = new List<PopupPage>();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<PopupPage> PopupStack => pilha;

        public Task PushAsync(PopupPage page, bool animate = true) => Device.InvokeOnMainThreadAsync(() =>
        {
            page.Parent = Application.Current;
            pilha.Add(page);
        });

        public Task PopAsync(bool animate = true) => Device.InvokeOnMainThreadAsync(() =>
        {
            // An empty stack is left as it is in this stub, while Rg.Plugins.Popup throws when
            // PopAsync finds no popup.
            if (pilha.Count > 0)
                pilha.RemoveAt(pilha.Count - 1);
        });
    }
}
