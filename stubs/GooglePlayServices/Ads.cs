// Stand-in of Google Play services ads: the banner shows its unit on the screen, the interstitial
// is loaded after LoadAd, the rewarded video loads unless the device is offline and plays to the end.
using Android.Content;
using Android.Gms.Ads.Reward;
using Android.Stub;
using Android.Views;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        static RewardedVideoAd premiado;

        /// <summary>
        /// Does nothing in this stub, unlike the real SDK, which initializes the ads library.
        /// </summary>
        public static void Initialize(Context context, string applicationCode) { }

        public static IRewardedVideoAd GetRewardedVideoAdInstance(Context context) => premiado ?? (premiado = new RewardedVideoAd());
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdView : ViewGroup
    {
        public AdView(Context context) : base(context) { }
        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        /// <summary>
        /// Loads nothing in this stub, while the real banner fetches and draws an ad; the banner's
        /// screen line shows its unit id either way.
        /// </summary>
        public void LoadAd(AdRequest request) { }
        public override string ScreenLine => "ad: " + AdUnitId;
    }

    public class InterstitialAd
    {
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public bool IsLoaded { get; private set; }
        /// <summary>
        /// Marks the ad loaded at once, with no network check and no listener call, whereas the
        /// real interstitial loads asynchronously.
        /// </summary>
        public void LoadAd(AdRequest request) => IsLoaded = true;
        public void Show()
        {
            IsLoaded = false;
            Device.Event("interstitial: " + AdUnitId);
        }
    }

    class RewardedVideoAd : IRewardedVideoAd
    {
        public bool IsLoaded { get; private set; }
        public IRewardedVideoAdListener RewardedVideoAdListener { get; set; }
        public string UserId { get; set; }

        public void LoadAd(string adUnitId, AdRequest request) => Device.Post(() =>
        {
            IsLoaded = Device.Online;
            if (IsLoaded)
                RewardedVideoAdListener?.OnRewardedVideoAdLoaded();
            else
                RewardedVideoAdListener?.OnRewardedVideoAdFailedToLoad(2);
        });

        public void Show()
        {
            IsLoaded = false;
            var ouvinte = RewardedVideoAdListener;
            Device.Post(ouvinte.OnRewardedVideoAdOpened);
            Device.Post(ouvinte.OnRewardedVideoStarted);
            Device.Post(() => ouvinte.OnRewarded(new RewardItem()));
            Device.Post(ouvinte.OnRewardedVideoAdClosed);
        }
    }

    class RewardItem : IRewardItem
    {
        public int Amount => 1;
        public string Type => "reward";
    }
}

namespace Android.Gms.Ads.Reward
{
    public interface IRewardItem
    {
        int Amount { get; }
        string Type { get; }
    }

    public interface IRewardedVideoAdListener
    {
        void OnRewarded(IRewardItem reward);
        void OnRewardedVideoAdClosed();
        void OnRewardedVideoAdFailedToLoad(int errorCode);
        void OnRewardedVideoAdLeftApplication();
        void OnRewardedVideoAdLoaded();
        void OnRewardedVideoAdOpened();
        void OnRewardedVideoStarted();
    }

    public interface IRewardedVideoAd
    {
        bool IsLoaded { get; }
        IRewardedVideoAdListener RewardedVideoAdListener { get; set; }
        string UserId { get; set; }
        void LoadAd(string adUnitId, Android.Gms.Ads.AdRequest request);
        void Show();
    }
}

namespace Google.Ads.Mediation.Admob
{
    public class AdMobAdapter { }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();
        /// <summary>
        /// Always Success in this stub, whatever the device, while the real call checks the
        /// installed Play services.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => false;
        public string GetErrorString(int errorCode) => "";
    }
}
