// Stand-in of Android.Content, Android.Content.PM and Android.Content.Res.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Stub;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";

        public virtual Res.Resources Resources => Res.Resources.System;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual PackageManager PackageManager => new PackageManager();
        public virtual void StartActivity(Intent intent) => Device.StartActivity(intent);
        /// <summary>
        /// Only the notification service is known here; any other name gives null, where Android
        /// returns its other system services.
        /// </summary>
        public virtual object GetSystemService(string name) => name == NotificationService ? NotificationManager.Instance : null;
    }

    [Flags]
    public enum ActivityFlags { NewTask = 268435456, ClearTop = 67108864 }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        readonly List<KeyValuePair<string, object>> extras = new List<KeyValuePair<string, object>>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public string Package { get; private set; }
        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetDataAndTypeAndNormalize(Android.Net.Uri data, string type) =>
            SetDataAndType(data.NormalizeScheme(), type?.ToLowerInvariant());
        public Intent SetPackage(string packageName) { Package = packageName; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        Intent Put(string name, object value)
        {
            extras.RemoveAll(e => e.Key == name);
            extras.Add(new KeyValuePair<string, object>(name, value));
            return this;
        }
        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, Intent value) => Put(name, value);

        internal object Extra(string name) => extras.FirstOrDefault(e => e.Key == name).Value;
        public string GetStringExtra(string name) => Extra(name) as string;

        /// <summary>
        /// The title is dropped and only the target intent is kept, under ExtraIntent, where
        /// Device.StartActivity looks for it.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra(ExtraIntent, target);

        public override string ToString()
        {
            var partes = new List<string> { Action, Data?.ToString(), Type, Package == null ? null : "package=" + Package };
            partes.AddRange(extras.Select(e => $"{e.Key}={(e.Value is string[] lista ? string.Join(",", lista) : e.Value)}"));
            return string.Join(" ", partes.Where(p => p != null));
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1 }

    [Flags]
    public enum PackageInfoFlags { MatchAll = 131072 }

    public class ApplicationInfo
    {
        public string PackageName { get; set; }
        public string ProcessName { get; set; }
    }

    public class PackageManager
    {
        /// <summary>The installed apps are those the environment variable ANDROID_PACKAGES names.</summary>
        public IList<ApplicationInfo> GetInstalledApplications(PackageInfoFlags flags) =>
            Device.Packages.Select(p => new ApplicationInfo { PackageName = p, ProcessName = p }).ToList();
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        internal static readonly Resources System = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }

        public class Theme
        {
            readonly Context contexto;
            readonly string nome;

            internal Theme(Context context, string name)
            {
                contexto = context;
                nome = name?.Replace("@style/", "");
            }

            /// <summary>Reads the attribute from the theme's style in Resources/values/styles.xml.</summary>
            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs)
            {
                var atributo = Device.Field(contexto, "Attribute", resid);
                var arquivo = Path.Combine(AppContext.BaseDirectory, "Resources", "values", "styles.xml");
                if (atributo == null || nome == null || !File.Exists(arquivo))
                    return false;
                // Only an item of the named style itself is read. Parent styles are not searched,
                // references are not followed, and resolveRefs is ignored, unlike Android.
                var valor = XDocument.Load(arquivo).Descendants("style")
                    .Where(s => (string)s.Attribute("name") == nome).Elements("item")
                    .FirstOrDefault(i => (string)i.Attribute("name") == atributo)?.Value.Trim();
                if (valor == null || !valor.StartsWith("#"))
                    return false;
                // A six-digit colour gets full alpha prepended: #336699 becomes FF336699, that is
                // 0xFF336699 as an unsigned value, stored as a negative int. An eight-digit value
                // such as #80336699 is used as written.
                outValue.Data = (int)Convert.ToUInt32((valor.Length == 7 ? "FF" : "") + valor.Substring(1), 16);
                return true;
            }
        }
    }
}
