/*
 * Android renderer that stands in a native AdMob smart banner for the shared AdmobControl. When an
 * element is attached and no native view exists yet, it builds an AdView from the element's ad
 * unit id and starts loading an ad with two registered test devices. It then sets the element's
 * height request from the screen's dp height and hands the view to the platform.
 */
using Android.Content;
using Android.Gms.Ads;
using TvPlay001.Controles;
using Acr.UserDialogs;
using TvPlay001.Classes;
using TvPlay001.Droid.Renderer;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(AdmobControl), typeof(AdMobRenderer))]
namespace TvPlay001.Droid.Renderer
{
    public class AdMobRenderer : ViewRenderer<AdmobControl, AdView>
    {
        public AdMobRenderer(Context context) : base(context)
        {
        }

        private int GetSmartBannerDpHeight()
        {
            // Pixels divided by density gives the height in dp, e.g. 1920 px at density 3 is 640
            // dp, which falls in the second band and returns 62.
            var dpHeight = Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density;

            if (dpHeight <= 400) { return 40; }
            if (dpHeight <= 720) { return 62; }
            return 102;
        }
        protected override void OnElementChanged(ElementChangedEventArgs<AdmobControl> e)
        {
            base.OnElementChanged(e);

            // The null check on Control keeps the AdView from being built again when the element
            // changes later.
            if ((Control == null) && (e.NewElement != null))
            {
                var adView = new AdView(Context)
                {
                    AdSize = AdSize.SmartBanner,
                    AdUnitId = Element.AdUnitId
                };
                var requestBuilder = new AdRequest.Builder();
                requestBuilder.AddTestDevice("1233C4B482B918D13E232F1AAA6C99F1");
                requestBuilder.AddTestDevice("3ACDE3B58253522F2C64E9C4F3CF9F54");
                adView.LoadAd(requestBuilder.Build());

                // The height is set on the element so the layout leaves room for the banner at the
                // chosen size.
                e.NewElement.HeightRequest = GetSmartBannerDpHeight();

                SetNativeControl(adView);
            }
        }
    }
}
