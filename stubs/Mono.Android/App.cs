// Stand-in of Android.App: activities, the application, services, dialogs and notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Stub;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string DataScheme { get; set; }
        public string DataMimeType { get; set; }
    }

    public class Application : Context
    {
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) { }

        public static Context Context => Device.Application;

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);
    }

    public class Service : Context { }

    public class Activity : Context
    {
        List<View> views = new List<View>();

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        /// <summary>
        /// Builds a new Theme object on each read, named by the activity's ActivityAttribute Theme;
        /// with no attribute the name is null, and ResolveAttribute then finds nothing.
        /// </summary>
        public Android.Content.Res.Resources.Theme Theme => new Android.Content.Res.Resources.Theme(this, GetType().GetCustomAttribute<ActivityAttribute>()?.Theme);
        public bool IsFinishing { get; private set; }

        internal void Create(Bundle b) => OnCreate(b);
        internal void Start() => OnStart();
        internal void Restart() { OnRestart(); OnStart(); }
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void Stop() => OnStop();
        internal void Destroy() => OnDestroy();

        protected virtual void OnCreate(Bundle savedInstanceState) => Device.Lifecycle(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnStart() => Device.Lifecycle(c => c.OnActivityStarted(this));
        protected virtual void OnRestart() { }
        protected virtual void OnResume() => Device.Lifecycle(c => c.OnActivityResumed(this));
        protected virtual void OnPause() => Device.Lifecycle(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Device.Lifecycle(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Device.Lifecycle(c => c.OnActivityDestroyed(this));

        public virtual void OnBackPressed() => Finish();

        public void Finish()
        {
            IsFinishing = true;
            Device.Finish(this);
        }

        public void SetContentView(int layoutResID) => views = Device.Inflate(this, layoutResID);

        public T FindViewById<T>(int id) where T : View => views.OfType<T>().FirstOrDefault(v => v.Id == id);

        /// <summary>The activity's part of the screen: its label and the views that show something.</summary>
        public virtual IEnumerable<string> Screen()
        {
            yield return $"== {GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? GetType().Name} ==";
            foreach (var view in views.Where(v => v.Visibility == ViewStates.Visible && v.ScreenLine != null))
                yield return view.ScreenLine;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public class Dialog
    {
        public Dialog(Context context) { }
        public virtual void Show()
        {
            if (!Device.Dialogs.Contains(this))
                Device.Dialogs.Add(this);
        }
        public void Dismiss() => Device.Dialogs.Remove(this);
    }

    public class AlertDialog : Dialog
    {
        string titulo, mensagem;
        readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> botoes = new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        public AlertDialog(Context context) : base(context) { }

        public void SetTitle(string title) => titulo = title;
        public void SetMessage(string message) => mensagem = message;
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) =>
            botoes.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));

        internal bool HasButton(string text) => botoes.Any(b => b.Key == text);

        internal void Press(string text)
        {
            var botao = botoes.First(b => b.Key == text);
            Dismiss();
            // Which is the button's position in the order the buttons were added (0, 1, ...), not
            // Android's negative BUTTON_POSITIVE and BUTTON_NEGATIVE codes.
            botao.Value?.Invoke(this, new DialogClickEventArgs(botoes.IndexOf(botao)));
        }

        public override string ToString() =>
            $"dialog: {titulo} | {mensagem} |" + string.Concat(botoes.Select(b => $" [{b.Key}]"));

        public class Builder
        {
            readonly AlertDialog dialogo;

            public Builder(Context context) { dialogo = new AlertDialog(context); }

            public Builder SetTitle(string title) { dialogo.SetTitle(title); return this; }
            public Builder SetMessage(string message) { dialogo.SetMessage(message); return this; }
            /// <summary>
            /// Positive and negative buttons are stored alike, in call order. A second call adds
            /// another button instead of replacing the first, as Android's builder does.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { dialogo.SetButton(text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { dialogo.SetButton(text, handler); return this; }
            public AlertDialog Create() => dialogo;
            public AlertDialog Show() { dialogo.Show(); return dialogo; }
        }
    }

    public enum NotificationImportance { Default = 3 }

    [Flags]
    public enum NotificationDefaults { Sound = 1 }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }
        public string Id { get; }
        public string Description { get; set; }
    }

    public class Notification
    {
        internal string Title, Text, ChannelId;

        public class Builder
        {
            readonly Notification notificacao = new Notification();

            public Builder(Context context) { }

            /// <summary>
            /// The icon, content intent, defaults and auto-cancel setters ignore their arguments
            /// here; only the title, text and channel id reach the notification.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetContentTitle(string title) { notificacao.Title = title; return this; }
            public Builder SetContentText(string text) { notificacao.Text = text; return this; }
            public Builder SetDefaults(NotificationDefaults defaults) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetChannelId(string channelId) { notificacao.ChannelId = channelId; return this; }
            public Notification Build() => notificacao;
        }
    }

    public class NotificationManager
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        readonly List<string> canais = new List<string>();

        public void CreateNotificationChannel(NotificationChannel channel) => canais.Add(channel.Id);
        /// <summary>From API 26 a notification whose channel was not created is dropped, as Android does.</summary>
        public void Notify(int id, Notification notification)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O && !canais.Contains(notification.ChannelId))
                Android.Util.Log.Debug("NotificationService", "No Channel found for channelId=" + notification.ChannelId);
            else
                Device.Notifications[id] = $"{notification.Title} | {notification.Text}";
        }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 134217728 }

    public class PendingIntent
    {
        /// <summary>
        /// Returns an empty object: the intent and flags are dropped, so a tapped notification
        /// opens nothing here.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent();
    }
}
