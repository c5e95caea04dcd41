/*
 * Holds one app-wide interstitial ad and the request used to load it. Load replaces both with a
 * new ad for the given unit id, using the context stored in Configurar.Contexto, and starts
 * loading it.
 */
using Android.Gms.Ads;
using TvPlay001.Classes;
using TvPlay001.Controles;
using Acr.UserDialogs;
using TvPlay001.Views;

namespace TvPlay001.Droid.Renderer
{
    public static class Intersticial
    {
        public static InterstitialAd AdInterstitial;
        public static AdRequest adRequest;

        public static void Load(string adId)
        {
            // Each call drops the previous ad object.
            AdInterstitial = new InterstitialAd((Android.Content.Context)Configurar.Contexto)
            {
                AdUnitId = adId
            };
            adRequest = new AdRequest.Builder()
                .AddTestDevice("1233C4B482B918D13E232F1AAA6C99F1")
                .AddTestDevice("3ACDE3B58253522F2C64E9C4F3CF9F54")
                .Build();
            AdInterstitial.LoadAd(adRequest);
        }
    }
}
