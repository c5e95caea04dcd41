/*
 * Registered with the Xamarin.Forms DependencyService as the Android IAdmobInterstitialAds,
 * showing the shared interstitial and passing rewarded video to MainActivity.
 */
using System.Threading.Tasks;
using TvPlay001.Controles;

[assembly: Xamarin.Forms.Dependency(typeof(TvPlay001.Droid.Renderer.InterstitialAdsImplementation))]

namespace TvPlay001.Droid.Renderer
{
    public class InterstitialAdsImplementation : IAdmobInterstitialAds
    {
        public Task Display(string adId)
        {
            // Intersticial.Load must have run first; if the ad is not loaded yet, nothing is
            // shown.
            if (Intersticial.AdInterstitial.IsLoaded)
            {
                Intersticial.AdInterstitial.Show();
                // After showing, a new ad is loaded so the next call has one ready.
                Intersticial.Load(Classes.Configurar.InterstitialAdId);
            }
            return Task.FromResult(true);
        }

        public Task Reward()
        {
            MainActivity.ShowRewardedVideo();
            return Task.FromResult(true);
        }
    }
}
