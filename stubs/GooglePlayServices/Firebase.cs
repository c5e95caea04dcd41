// Stand-in of Firebase: holds a device token and hands the console's `push TITLE | BODY` (a bare
// `push` is a data-only message) and `token` to the app's services found by their IntentFilter
// actions.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Stub;

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp InitializeApp(Context context)
        {
            Device.Commands.Add((comando, argumento) =>
            {
                if (comando == "push")
                {
                    var partes = argumento.Split('|');
                    foreach (var servico in Servicos<Messaging.FirebaseMessagingService>("com.google.firebase.MESSAGING_EVENT"))
                        servico.OnMessageReceived(argumento == "" ? new Messaging.RemoteMessage() : new Messaging.RemoteMessage(partes[0].Trim(), partes.Length > 1 ? partes[1].Trim() : ""));
                    return true;
                }
                if (comando == "token")
                {
                    // The new token is a random hex string made here, not one issued by Firebase.
                    Iid.FirebaseInstanceId.Instance.Token = Guid.NewGuid().ToString("N");
                    foreach (var servico in Servicos<Iid.FirebaseInstanceIdService>("com.google.firebase.INSTANCE_ID_EVENT"))
                        servico.OnTokenRefresh();
                    return true;
                }
                return false;
            });
            return new FirebaseApp();
        }

        /// <summary>
        /// Each command builds fresh instances of every matching service type through its
        /// parameterless constructor.
        /// </summary>
        static T[] Servicos<T>(string acao) => Device.Application.GetType().Assembly.GetTypes()
            .Where(t => typeof(T).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(acao)))
            .Select(t => (T)Activator.CreateInstance(t)).ToArray();
    }
}

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        public static FirebaseAnalytics GetInstance(Context context) => new FirebaseAnalytics();
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceId
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();
        public string Token { get; internal set; } = Guid.NewGuid().ToString("N");
    }

    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        readonly Notification notificacao;

        /// <summary>A data-only message: no notification payload.</summary>
        public RemoteMessage() { }
        public RemoteMessage(string title, string body) { notificacao = new Notification { Title = title, Body = body }; }

        public Notification GetNotification() => notificacao;

        public class Notification
        {
            public string Title { get; internal set; }
            public string Body { get; internal set; }
        }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}
