/*
 * Hosts the Xamarin.Forms app on Android and wires in ads, Firebase notifications and an in-app
 * video player. MainActivity initializes the Forms and plugin libraries, loads App, creates the
 * notification channel and keeps one rewarded video ad loaded. The static ShowRewardedVideo shows
 * that ad, OnRewarded sets a flag, and OnRewardedVideoAdClosed uses the flag and
 * Configurar.PaginaReward to choose a page before reloading the ad. MainApplication keeps
 * CrossCurrentActivity pointed at the foreground activity, and MyFireMessagingService posts
 * incoming notification payloads on MainActivity's channel. PlayerInternoActivity streams the URL
 * passed in its intent through a VideoView.
 */
using System;
using System.Collections.Generic;
using TvPlay001.Classes;
using Android.Gms.Ads;
using Plugin.CurrentActivity;
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using System.IO;
using Android.Util;
using Android.Gms.Ads.Reward;
using Google.Ads.Mediation.Admob;
using TvPlay001.Droid.Renderer;
using System.Net.Http;
using Acr.UserDialogs;
using Firebase;
using Android.Gms.Common;
using Android.Content;
using Firebase.Analytics;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Media;
using System.Text;

namespace TvPlay001.Droid
{
    /// <summary>
    /// Because rotation and screen-size changes are declared as handled, turning the device does
    /// not recreate the activity, so the initialization in OnCreate runs once per launch rather
    /// than once per rotation.
    /// </summary>
    [Activity(Label = "TvPlay Online", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity, IRewardedVideoAdListener
    {
        /// <summary>
        /// Static so that the static ShowRewardedVideo can reach the instance assigned in OnCreate;
        /// it is null until OnCreate has run.
        /// </summary>
        public static IRewardedVideoAd RewardedVideoAd { get; set; }
        protected IRewardedVideoAd _rewardedVideoAd;
        /// <summary>
        /// Guards _isRewardedVideoLoading between LoadRewardedVideoAd and the loaded and failed
        /// callbacks.
        /// </summary>
        private static object _lock = new object();
        private static string AD_UNIT_ID = Configurar.PremiadoAdId;
        private static readonly string TAG = "MainActivity";
        /// <summary>
        /// True from the moment a request is sent until OnRewardedVideoAdLoaded or
        /// OnRewardedVideoAdFailedToLoad arrives, which stops a second LoadAd while one is still
        /// pending.
        /// </summary>
        private bool _isRewardedVideoLoading;
        private FirebaseAnalytics firebaseAnalytics;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // These layout resources must be set before base.OnCreate so FormsAppCompatActivity
            // inflates its tab bar and toolbar from them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(savedInstanceState);

            Window.AddFlags(WindowManagerFlags.Fullscreen);

            // Forms.Init has to run before LoadApplication, and the Material and Popup libraries
            // are initialized after it.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            XF.Material.Droid.Material.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this, savedInstanceState);
            MobileAds.Initialize(ApplicationContext, Configurar.AppId);
            UserDialogs.Init(this);

            // Passing false gives the status bar the theme's colorPrimary instead of a transparent
            // bar.
            MakeStatusBarTranslucent(false);

            firebaseAnalytics = FirebaseAnalytics.GetInstance(this);
            FirebaseApp.InitializeApp(ApplicationContext);

            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments); // Documents folder
            LoadApplication(new App(documentsPath));

            // This is set only after LoadApplication, so code that runs while App is being
            // constructed still sees the earlier value of Configurar.Contexto.
            Configurar.Contexto = this;

            Intersticial.Load(Configurar.InterstitialAdId);

            // The result is ignored. When the error cannot be resolved the method calls Finish,
            // but the rest of OnCreate still runs.
            IsPlayServicesAvailable();
            
            CreateNotificationChannel();

            // The listener is attached before the first load so the load callbacks reach this
            // activity.
            RewardedVideoAd = MobileAds.GetRewardedVideoAdInstance(this);
            RewardedVideoAd.RewardedVideoAdListener = this;
            LoadRewardedVideoAd();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }

        /// <summary>
        /// Returns true only when Play Services reports Success. A resolvable error is only logged,
        /// while any other error is logged and also closes the activity. Both error cases return
        /// false.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    Log.Debug(TAG, GoogleApiAvailability.Instance.GetErrorString(resultCode));
                }

                else
                {
                    Log.Debug(TAG, "This device is not supported");
                    Finish();
                }
                return false;

            }
            else
            {
                Log.Debug(TAG, "Google Play Services is available.");
                return true;
            }

        }

        /// <summary>
        /// Runs on every OnCreate. The channel ID doubles as the name shown to the user, and the
        /// description is left empty.
        /// </summary>
        void CreateNotificationChannel()
        {

            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }
            var channelName = CHANNEL_ID;
            var channelDescription = string.Empty;
            var channel = new NotificationChannel(CHANNEL_ID, channelName, NotificationImportance.Default)
            {
                Description = channelDescription
            };

            var notificationManager = (NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        /// <summary>
        /// Also read by MyFireMessagingService, which posts its notifications on this channel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "my_notification_channel";
        internal static readonly int NOTIFICATION_ID = 100;

        /// <summary>
        /// With true the bar becomes transparent and content is laid out behind it. With false the
        /// bar takes colorPrimary and the layout flags are cleared.
        /// </summary>
        private void MakeStatusBarTranslucent(bool makeTranslucent)
        {
            if (makeTranslucent)
            {
                SetStatusBarColor(Android.Graphics.Color.Transparent);
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    Window.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutFullscreen);
                }
            }
            else
            {
                using (var tv = new TypedValue())
                {
                    // If the theme does not resolve colorPrimary, the status bar color is left
                    // unchanged.
                    if (Theme.ResolveAttribute(Resource.Attribute.colorPrimary, tv, true))
                    {
                        var statusBarColor = new Android.Graphics.Color(tv.Data);

                        SetStatusBarColor(statusBarColor);
                    }
                }
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    // Setting this to zero clears the LayoutStable and LayoutFullscreen flags that
                    // the translucent branch sets.
                    Window.DecorView.SystemUiVisibility = 0;
                }
            }
        }

        /// <summary>
        /// Sends a request only when none is pending and no ad is already loaded, so repeated calls
        /// start at most one load at a time. The flag is cleared only by the loaded and failed
        /// callbacks.
        /// </summary>
        public void LoadRewardedVideoAd()
        {

            lock (_lock)
            {
                if (!_isRewardedVideoLoading && !RewardedVideoAd.IsLoaded)
                {
                    _isRewardedVideoLoading = true;
                    Bundle extras = new Bundle();

                    extras.PutBoolean("_noRefresh", true);

                    new AdMobAdapter();

                    AdRequest request = new AdRequest.Builder()
                       .AddTestDevice("TEST_DEVICE_ID_1")
                       .AddTestDevice("TEST_DEVICE_ID_2")
                       .AddTestDevice("TEST_DEVICE_ID_3")
                       .Build();

                       RewardedVideoAd.UserId = "pub-0000000000000000";
                       RewardedVideoAd.LoadAd(AD_UNIT_ID, request);
                }
            }
        }

        /// <summary>
        /// When no ad is loaded nothing happens, so the navigation in OnRewardedVideoAdClosed is
        /// not reached for that attempt.
        /// </summary>
        public static void ShowRewardedVideo()
        {
            if (RewardedVideoAd.IsLoaded)
            {
                RewardedVideoAd.Show();

            }
        }

        /// <summary>
        /// Connects OnRewarded with OnRewardedVideoAdClosed. If the ad is closed before the reward
        /// is granted, the flag stays false and no page is opened.
        /// </summary>
        public bool Rewarded { get; set; }

        public async void OnRewarded(IRewardItem reward)
        {
            // The reward can arrive while the ad is still showing, so the user is asked to close
            // it. Navigation waits for the close callback.
            Toast.MakeText(this, "Feche a propaganda para continuar.", ToastLength.Long).Show();

            Rewarded = true;
        }

        /// <summary>
        /// PaginaReward values 1 to 5 choose the page, and any other value opens nothing. Values 3
        /// and 5 cast ObjetoPaginaReward to Category and SubCategory, so the caller must store an
        /// object of that type first. For example, PaginaReward 5 with a SubCategory pushes a
        /// VideosPage for it.
        /// </summary>
        public async void OnRewardedVideoAdClosed()
        {
            if (Rewarded)
            {
                if (Configurar.PaginaReward == 1)
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.PesquisaPage());
                else if (Configurar.PaginaReward == 2)
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.VersaoCompletaPage());
                else if (Configurar.PaginaReward == 3)
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.ItemDetailPage(new ViewModels.ItemDetailViewModel((Models.Category)Configurar.ObjetoPaginaReward), false));
                else if (Configurar.PaginaReward == 4)
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.FavoritoPage());
                else if (Configurar.PaginaReward == 5)
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.VideosPage(new ViewModels.VideoViewModel((Models.SubCategory)Configurar.ObjetoPaginaReward)));

            }
            // The flag is reset whether or not navigation happened, and a new ad is requested so
            // the next ShowRewardedVideo call has one ready.
            Rewarded = false;
            LoadRewardedVideoAd();
        }

        /// <summary>
        /// Clearing the flag lets a later LoadRewardedVideoAd retry the request. ErroReward is set
        /// here and is not reset anywhere in this code.
        /// </summary>
        public void OnRewardedVideoAdFailedToLoad( int errorCode)
        {
            lock (_lock)
            {
                _isRewardedVideoLoading = false;
            }
            Configurar.ErroReward = true;
        }

        public void OnRewardedVideoAdLeftApplication()
        {
        }

        /// <summary>
        /// After this callback IsLoaded is true, so LoadRewardedVideoAd does nothing until the ad
        /// has been shown and closed.
        /// </summary>
        public void OnRewardedVideoAdLoaded()
        {
            lock (_lock)
            {
                _isRewardedVideoLoading = false;
            }


        }

        public void OnRewardedVideoAdOpened()
        {
        }

        public void OnRewardedVideoStarted()
        {
            Toast.MakeText(this, "Assista o vídeo ate o final", ToastLength.Short).Show();
        }
    }

    /// <summary>
    /// Declared with an intent filter for the given action on http video data. It only calls the
    /// base OnCreate and sets no content.
    /// </summary>
    [Activity(Label = "MainActivity2")]
    [IntentFilter(new[] { "com.xamarin.example.TEST" }, DataScheme = "http", DataMimeType = "video/*")]
    public class MainActivity2 : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
    }

    /// <summary>
    /// Registers itself for activity lifecycle callbacks and updates CrossCurrentActivity when any
    /// activity is created, started or resumed, so plugins that depend on it see the foreground
    /// activity.
    /// </summary>
    [global::Android.App.Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android needs this JNI constructor in order to create the Application subclass
        /// from Java.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
          : base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            RegisterActivityLifecycleCallbacks(this);

            CrossCurrentActivity.Current.Init(this);

        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }

    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : Firebase.Iid.FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        // The refreshed token is passed to SendRegistrationToServer, which has an empty body.
        public override void OnTokenRefresh()
        {
            var refreshedToken = Firebase.Iid.FirebaseInstanceId.Instance.Token;
            Log.Debug(TAG, "Refreshed token received.");
            SendRegistrationToServer(refreshedToken);
        }
        void SendRegistrationToServer(string token)
        {
        }
    }

    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFireMessagingService : Firebase.Messaging.FirebaseMessagingService
    {
        // Every received message is passed to SendNotification, which ignores messages that have
        // no notification payload.
        public override void OnMessageReceived(Firebase.Messaging.RemoteMessage message)
        {
            base.OnMessageReceived(message);

            SendNotification(message);
        }
        public void SendNotification(Firebase.Messaging.RemoteMessage message)
        {
            // Only messages with a notification payload are handled; a data-only message, whose
            // GetNotification() is null, is ignored.
            if (message.GetNotification() == null)
                return;
            var body = message.GetNotification().Body;
            var title = message.GetNotification().Title;

            var builder = new Notification.Builder(this);
            // From API 26 a notification without the channel that MainActivity creates is dropped.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                builder.SetChannelId(MainActivity.CHANNEL_ID);
            builder.SetSmallIcon(Resource.Drawable.icon);
            // Because of ClearTop, tapping the notification brings up MainActivity and clears any
            // activities stacked above it.
            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            // With request code 0 and no flags, the same PendingIntent is matched and reused for
            // every notification.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, 0);
            builder.SetContentIntent(pendingIntent);
            builder.SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.icon));

            builder.SetContentTitle(title);
            builder.SetContentText(body);
            builder.SetDefaults(NotificationDefaults.Sound);
            builder.SetAutoCancel(true);

            var manager = (NotificationManager)GetSystemService(Context.NotificationService);
            // Every message uses the fixed ID 1, so a new notification replaces the one already
            // shown.
            manager.Notify(1, builder.Build());
        }
    }

    /// <summary>
    /// Runs landscape and fullscreen. SingleTop means a launch while it is already on top reuses
    /// this instance instead of stacking a new one.
    /// </summary>
    [Activity(Label = "PlayerInternoActivity"
        , ScreenOrientation = ScreenOrientation.Landscape
        , LaunchMode = Android.Content.PM.LaunchMode.SingleTop
        , Theme = "@android:style/Theme.NoTitleBar.Fullscreen")]
    public class PlayerInternoActivity : Android.Support.V4.App.FragmentActivity, MediaPlayer.IOnPreparedListener, MediaPlayer.IOnErrorListener
    {
        VideoView videoView;
        ProgressBar progressBar;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            try
            {

                this.SetContentView(Resource.Layout.videoview);

                videoView = FindViewById<VideoView>(Resource.Id.MyVideo);
                progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);

                progressBar.Visibility = ViewStates.Visible;

                //MediaController Init
                MediaController mediaController = new MediaController(this);
                mediaController.SetAnchorView(videoView);
                videoView.SetMediaController(mediaController);


                // These headers are sent with the stream request. User-Agent falls back to an
                // empty string when Configurar.Versao.User is null.
                Dictionary<string, string> httpHeaders = new Dictionary<string, string>();
                httpHeaders.Add("User-Agent", Configurar.Versao.User ?? "");
                httpHeaders.Add("Accept-Encoding", "gzip");
                httpHeaders.Add("Connection", "Keep-Alive");

                // The stream URL must be put in the intent extra "canalURLAssistir" by whoever
                // starts this activity.
                videoView.SetVideoURI(global::Android.Net.Uri.Parse(this.Intent.GetStringExtra("canalURLAssistir")), httpHeaders);
                videoView.SetOnPreparedListener(this);
                videoView.SetOnErrorListener(this);


                // Start is called before the stream is prepared. VideoView begins playing once
                // preparation finishes, and OnPrepared then hides the spinner.
                videoView.Start();


            }
            catch
            { }
        }

        /// <summary>
        /// OnRestart and OnPause pair up, so playback pauses when the activity leaves the
        /// foreground and starts again when it comes back after being stopped.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();
            videoView.Start();
        }
        protected override void OnPause()
        {
            base.OnPause();
            videoView.Pause();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void OnPrepared(MediaPlayer mp)
        {
            progressBar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Returning true marks the error as handled, so VideoView shows no error dialog of its
        /// own. Pressing OK on this alert closes the player.
        /// </summary>
        public bool OnError(MediaPlayer mp, [GeneratedEnum] MediaError what, int extra)
        {
            progressBar.Visibility = ViewStates.Gone;

            AlertDialog alerta = new AlertDialog.Builder(this).Create();
            alerta.SetMessage("Este vídeo não pode ser reproduzido no momento.");
            alerta.SetButton("OK", (s, ev) => { this.Finish(); });
            alerta.Show();


            return true;
        }
    }
}
