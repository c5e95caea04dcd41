/*
 * Implements the ITeste dependency service on Android; the assembly Dependency attribute registers
 * it so shared Xamarin.Forms code can resolve it. Init turns a PlayerPath into an Intent chosen by
 * its package string: it launches an external or built-in player or edits the favorites store, and
 * falls back to an install prompt when the launch fails. GetPackageName and GetPackage scan
 * installed applications by process name; the latter shows a warning dialog and reports true on
 * the first match from a fixed list. Dialogs and toasts use Configurar.Contexto, so it must hold a
 * usable Android Context before these run.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.Net;
using Android.Widget;
using TvPlay001.Classes;
using TvPlay001.Controles;
using TvPlay001.Droid.Renderer;
using TvPlay001.Models;
using TvPlay001.Repositorio;
using Xamarin.Forms;
using static Android.Provider.Settings;
using Device = Xamarin.Forms.Device;

[assembly: Dependency(typeof(Teste))]

namespace TvPlay001.Droid.Renderer
{
    /// <summary>
    /// Holds no fields: each method reads shared values from Configurar and the current Android
    /// context on every call, so instances are interchangeable.
    /// </summary>
    public class Teste : ITeste
    {
        /// <summary>
        /// Returns true when any installed application's ProcessName equals pack exactly, using
        /// case-sensitive ordinal string equality. Any exception from the package manager is
        /// swallowed and yields false, so false means either not installed or the lookup failed.
        /// Nothing is awaited, so the work runs synchronously on the caller's thread; Init uses it
        /// to prefer a pro player variant.
        /// </summary>
        public async Task<bool> GetPackageName(string pack)
        {
            try
            {
                var pacotes = Android.App.Application.Context.PackageManager.GetInstalledApplications(PackageInfoFlags.MatchAll);

                foreach (var packagem in pacotes)
                {
                    // ProcessName equals the package name unless an app declares a custom process,
                    // so this is a package check only for apps that keep the default.
                    if (packagem.ProcessName == pack)
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Compares each installed application's ProcessName against a fixed list of package names.
        /// The first application that matches any entry triggers one warning dialog naming the app
        /// to uninstall and returns true. It returns false when nothing matches or the query
        /// throws.
        /// </summary>
        public async Task<bool> GetPackage(string nome, string pack)
        {
            try
            {

                var pacotes = Android.App.Application.Context.PackageManager.GetInstalledApplications(PackageInfoFlags.MatchAll);

                // The outer loop runs over installed apps and the checks sit inside it, so with
                // two listed apps installed the dialog names whichever one the package manager
                // lists first, not the first check below, and only one message is shown.
                foreach (var packagem in pacotes)
                {
                    if (packagem.ProcessName == "app.greyshirts.sslcapture")
                    {
                        // Mensagem is async void and only shows the dialog, so the return right
                        // after does not wait for the user to dismiss it.
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Packet Capture");
                        return true;
                    }
                    if (packagem.ProcessName == "jp.co.taosoftware.android.packetcapture")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: tPacketCapture");
                        return true;
                    }
                    if (packagem.ProcessName == "com.minhui.networkcapture")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: NetCapture");
                        return true;
                    }
                    if (packagem.ProcessName == "com.guoshi.httpcanary")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: HttpCanary");
                        return true;
                    }
                    if (packagem.ProcessName == "com.guoshi.httpcanary.premium")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: HttpCanary (Premium)");
                        return true;
                    }
                    if (packagem.ProcessName == "com.myprog.netutils")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Network Utilities");
                        return true;
                    }
                    if (packagem.ProcessName == "com.dans.apps.webd")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Debug Proxy");
                        return true;
                    }
                    if (packagem.ProcessName == "uk.co.opticiancms.wifiprobe")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: WiFinspect [Root]");
                        return true;
                    }
                    if (packagem.ProcessName == "com.ngb.wpsconnect")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: WPS Connect");
                        return true;
                    }
                    if (packagem.ProcessName == "com.zimperium.zshellshock")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: ");
                        return true;
                    }
                    if (packagem.ProcessName == "com.frtparlak.smartpacket")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: frtparlak.smartpacket");
                        return true;
                    }
                    if (packagem.ProcessName == "org.csploit.android")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: org.csploit.android");
                        return true;
                    }
                    if (packagem.ProcessName == "com.esminis.server.apache")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: HTTP Server powered by Apache");
                        return true;
                    }
                    if (packagem.ProcessName == "com.pzolee.networkscanner")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Network Scanner");
                        return true;
                    }
                    if (packagem.ProcessName == "com.msint.iptools.info")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: IP Tools - Router Admin Setup & Network Utilities");
                        return true;
                    }
                    if (packagem.ProcessName == "org.sandroproxy")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: SandroProxy");
                        return true;
                    }
                    if (packagem.ProcessName == "com.evbadroid.proxymon")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Sniffer Proxymon SSL [ROOT]");
                        return true;
                    }
                    if (packagem.ProcessName == "com.evozi.injector")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: HTTP Injector - (SSH/Proxy/VPN)");
                        return true;
                    }
                    // Matching is exact equality, so a suffixed variant such as this ".pro"
                    // package needs its own entry next to the base package checked earlier.
                    if (packagem.ProcessName == "com.minhui.networkcapture.pro")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: NetKeeper");
                        return true;
                    }
                    if (packagem.ProcessName == "org.torproject.android")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Orbot Proxy com Tor");
                        return true;
                    }
                    if (packagem.ProcessName == "net.openvpn.openvpn")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: OpenVPN Connect – Fast & Safe SSL VPN Client");
                        return true;
                    }
                    if (packagem.ProcessName == "com.icecoldapps.proxyserver")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Proxy Server");
                        return true;
                    }
                    if (packagem.ProcessName == "org.sandroproxy.drony")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Drony");
                        return true;
                    }
                    if (packagem.ProcessName == "com.ddm.blocknet")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: BlockaNet: Free Proxy List");
                        return true;
                    }
                    if (packagem.ProcessName == "team.dev.epro.proxyserver")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: eProxy For Android");
                        return true;
                    }
                    if (packagem.ProcessName == "cn.trinea.android.developertools")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Dev Tools(Android Developer Tools)");
                        return true;
                    }
                    if (packagem.ProcessName == "com.uic.devicedebug2")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Device Debug");
                        return true;
                    }
                    if (packagem.ProcessName == "com.turbobytes.dig")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: DNS debugger");
                        return true;
                    }
                    if (packagem.ProcessName == "org.proxydroid")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: ProxyDroid");
                        return true;
                    }
                    if (packagem.ProcessName == "com.ttxapps.wifiadb")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: WiFi ADB - Debug Over Air");
                        return true;
                    }
                    if (packagem.ProcessName == "com.tools.netgel.netx")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: NetX Network Tools");
                        return true;
                    }
                    if (packagem.ProcessName == "ua.com.streamsoft.pingtools")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: PingTools Network Utilities");
                        return true;
                    }
                    if (packagem.ProcessName == "ua.com.streamsoft.pingtoolspro")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: PingTools Pro");
                        return true;
                    }
                    if (packagem.ProcessName == "org.connectbot")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: ConnectBot");
                        return true;
                    }
                    if (packagem.ProcessName == "com.server.auditor.ssh.client")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Termius - SSH/SFTP and Telnet client");
                        return true;
                    }
                    if (packagem.ProcessName == "com.myprog.netscan")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Network Scanner");
                        return true;
                    }
                    if (packagem.ProcessName == "dev.ukanth.ufirewall")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: AFWall+ (Android Firewall +)");
                        return true;
                    }
                    if (packagem.ProcessName == "com.nitramite.cryptography")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Cryptography - Collection of ciphers and hashes");
                        return true;
                    }
                    if (packagem.ProcessName == "com.vrem.wifianalyzer")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: WiFiAnalyzer (open-source)");
                        return true;
                    }
                    if (packagem.ProcessName == "net.techet.netanalyzer.an")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Network Analyzer Pro");
                        return true;
                    }
                    if (packagem.ProcessName == "cz.mroczis.netmonster")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: ProxyDroid");
                        return true;
                    }
                    if (packagem.ProcessName == "com.shunra.nce")
                    {
                        Mensagem("Para utilizar nosso aplicativo é necessário desinstalar o seguinte aplicativo: Micro Focus Network Capture Express");
                        return true;
                    }
                }
            }
            catch { }

            // Also reached when the query or a dialog throws, because the empty catch above
            // discards the exception.
            return false;
        }

        /// <summary>
        /// Chooses behavior from path.Pacote: exact matches are checked first, then two substring
        /// checks, and anything else goes to a generic branch that targets path.Pacote as the
        /// package. The two favorites branches return early without starting an activity. Every
        /// other branch falls through to one StartActivity, whose failure opens the install prompt.
        /// </summary>
        public async Task Init(PlayerPath path)
        {
            // Placeholder only; every branch that reaches the shared StartActivity replaces it.
            Intent intent = new Intent();
            var uri = Android.Net.Uri.Parse(path.URL);
            if (path.Pacote == "com.sytetor.lista")
            {
                intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, "video/*");
                intent.PutExtra("title", Configurar.Titulo);
            }
            else if (path.Pacote == "com.iptvplay.interno")
            {
                // Explicit intent to the in-app PlayerInternoActivity; that activity must read the
                // URL from the "canalURLAssistir" extra.
                intent = new Intent((Context)Configurar.Contexto, typeof(PlayerInternoActivity));
                intent.PutExtra("canalURLAssistir", path.URL);
            }
            else if (path.Pacote == "com.android.chrome")
            {
                intent = new Intent(Intent.ActionView);
                intent.SetPackage(path.Pacote);
                intent.SetData(uri);
                intent.SetFlags(ActivityFlags.NewTask);
                // The browser launch has its own try. On failure it swaps in the internal player
                // intent and falls through to the shared StartActivity below instead of showing
                // the install prompt.
                try
                {
                    Forms.Context.StartActivity(intent);
                    return;
                }
                catch
                {
                    intent = new Intent((Context)Configurar.Contexto, typeof(PlayerInternoActivity));
                    intent.PutExtra("canalURLAssistir", path.URL);
                }
            }
            else if (path.Pacote == "add.favoritos")
            {
                using (var db = new Repositorio.Favorito())
                {
                    // Looks up by video Id and inserts only when absent, so adding the same item
                    // twice creates no duplicate; the toast is still shown in that case.
                    var response = db.FindId(path.Video.Id);
                    if (response == null)
                    {
                        // Copies the video's fields into a new Favorito model, keeping the same Id
                        // so later FindId lookups hit it.
                        db.Insert(new Models.Favorito()
                        {
                            category = path.Video.category,
                            Id = path.Video.Id,
                            IdCategory = path.Video.IdCategory,
                            Image = path.Video.Image,
                            Name = path.Video.Name,
                            Tab = path.Video.Tab,
                            url = path.Video.url
                        });
                    }
                }
                Toast.MakeText((Context)Configurar.Contexto, "Item foi adicionado aos favoritos!", ToastLength.Long).Show();
                return;
            }
            else if (path.Pacote == "remove.favoritos")
            {
                using (var db = new Repositorio.Favorito())
                {
                    // Deletes path.Favorito rather than anything built from path.Video, so callers
                    // must fill Favorito for the remove action.
                    db.Delete(path.Favorito);
                }
                Toast.MakeText((Context)Configurar.Contexto, "Item foi removido dos favoritos!", ToastLength.Long).Show();
                return;
            }
            else if (path.Pacote == "com.mxtech.videoplayer.ad")
            {
                // Prefers the pro variant when it is installed. The change to path.Pacote persists
                // on the caller's object and also becomes the package the install prompt points to
                // if the launch fails.
                if (await GetPackageName("com.mxtech.videoplayer.pro"))
                {
                    path.Pacote = "com.mxtech.videoplayer.pro";
                }

                intent = new Intent(Intent.ActionView);
                intent.SetPackage(path.Pacote);
                intent.SetDataAndType(uri, "video/*");
                intent.PutExtra("title", Configurar.Titulo);
                // The User-Agent is a fixed prefix joined with Configurar.Versao.User.
                var user = "Ixrodor" + Configurar.Versao.User;
                var headers = new[] { "User-Agent", user };
                // The headers extra is a flat string array of name/value pairs, here a single
                // pair: ["User-Agent", user].
                intent.PutExtra("headers", headers);
            }
            else if (path.Pacote == "org.videolan.vlc")
            {
                intent = new Intent(Intent.ActionView);
                intent.SetPackage(path.Pacote);
                // The Normalize variant lower-cases the URI scheme and MIME type before setting
                // them, so a scheme written as "HTTP" still matches the player's intent filters.
                intent.SetDataAndTypeAndNormalize(uri, "video/*");
                intent.PutExtra("title", Configurar.Titulo);
            }
            else if (path.Pacote.Contains("com.sytetor.playerapp"))
            {
                // Targets an action string instead of a package. The URL travels as the "url"
                // extra, not as intent data, and the user agent travels under "userAgent".
                intent = new Intent("com.sytetor.playerapp.MainActivity");
                intent.PutExtra("url", path.URL);
                intent.PutExtra("title", Configurar.Titulo);
                intent.PutExtra("userAgent", "Ixrodor" + Configurar.Versao.User);
            }
            else if (path.Pacote.Contains("com.sytetor.vlc"))
            {
                intent = new Intent(Intent.ActionView);
                // The package is fixed to the base name regardless of any extra text in Pacote
                // that let the Contains check match.
                intent.SetPackage("com.sytetor.vlc");
                intent.SetDataAndTypeAndNormalize(uri, "video/*");
                intent.PutExtra("title", Configurar.Titulo);
            }
            else
            {
                // The user agent is passed both as a plain "User-Agent" extra and as the headers
                // pair, so a player that reads either key receives it.
                intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, "video/*");
                intent.PutExtra("title", Configurar.Titulo);
                intent.SetPackage(path.Pacote);
                var user = "Ixrodor" + Configurar.Versao.User;
                intent.PutExtra("User-Agent", user);
                var headers = new[] { "User-Agent", user };
                intent.PutExtra("headers", headers);
            }

            try
            {
                // StartActivity throws ActivityNotFoundException when no installed app can handle
                // the intent, for example when the target package is absent; the catch below turns
                // that into an install prompt.
                Forms.Context.StartActivity(intent);
            }
            catch (System.Exception)
            {
                // A Pacote containing the player-app text gets an upgrade message; any other gets
                // a message naming path.Player.
                if (path.Pacote.Contains("com.sytetor.playerapp"))
                {
                    OpenAlertPackage("Disponibilizamos um novo Player Interno com várias melhorias, clique a baixo para instalar!", path.Pacote, path.URL);
                }
                else
                {
                    OpenAlertPackage("Você não tem o '" + path.Player + "' instalado, clique a baixo para instalar!", path.Pacote, path.URL);
                }
            }
        }

        /// <summary>
        /// Shows a dialog whose positive button opens an install location. If pacote contains
        /// "http", it is treated as "label|address" and the segment after the first '|' is opened.
        /// Otherwise the Play Store details page for the package id is opened; for example, pacote
        /// "org.videolan.vlc" opens the details page with id=org.videolan.vlc.
        /// </summary>
        public async void OpenAlertPackage(string message, string pacote, string url)
        {
            try
            {
                AlertDialog.Builder alert = new AlertDialog.Builder((Context)Configurar.Contexto);
                alert.SetTitle(Configurar.Titulo);
                alert.SetMessage(message);
                alert.SetPositiveButton("Instalar Player", (senderAlert, args) =>
                {

                    if (pacote.Contains("http"))
                    {
                        Device.OpenUri(new System.Uri(pacote.Split('|')[1]));
                    }
                    else
                    {
                        Device.OpenUri(new System.Uri("https://play.google.com/store/apps/details?id=" + pacote));
                    }
                });
                // Cancel does nothing beyond the default dismissal of the dialog.
                alert.SetNegativeButton("Cancelar", (senderAlert, args) =>
                {
                    return;
                });
                Dialog dialog = alert.Create();
                dialog.Show();
            }
            catch (Exception erro)
            {
                Toast.MakeText((Context)Configurar.Contexto, erro.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Builds an email intent. The message/rfc822 type limits the chooser to mail-capable apps,
        /// the recipient is a fixed support address, and null title or status become empty strings.
        /// The chooser is given an empty title.
        /// </summary>
        public void ShareEmail(string title, string status)
        {
            var mail = new Intent(Android.Content.Intent.ActionSend);
            mail.SetType("message/rfc822");
            mail.PutExtra(Intent.ExtraEmail, new[] { "suporte@tvplay.example" });
            mail.PutExtra(Intent.ExtraSubject, title ?? string.Empty);
            mail.PutExtra(Intent.ExtraText, status ?? "");
            Forms.Context.StartActivity(Intent.CreateChooser(mail, ""));
        }

        public void ShareLink(string title, string status, string link)
        {
            // Reorders the arguments: ShareOnService takes status first, then title and link.
            ShareOnService(status, title, link);
        }

        void ShareOnService(string status, string title = "", string link = "")
        {
            var intent = new Intent(Intent.ActionSend);
            // The body is "status - link"; for example, status "Assista" and link "x" give
            // "Assista - x", and two nulls give " - ".
            intent.PutExtra(Intent.ExtraText, string.Format("{0} - {1}", status ?? String.Empty, link ?? string.Empty));
            intent.PutExtra(Intent.ExtraSubject, title ?? string.Empty);
            intent.SetType("text/plain");
            // SetFlags replaces all flags with ClearTop and AddFlags then adds NewTask, leaving
            // both set. NewTask is required because the activity starts from the application
            // context rather than an activity.
            intent.SetFlags(ActivityFlags.ClearTop);
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

        /// <summary>
        /// Shows an "Atenção" dialog with no buttons, so the user closes it with back or by
        /// touching outside it. Errors fall back to a toast, the same as in OpenAlertPackage.
        /// </summary>
        async void Mensagem(string message)
        {
            try
            {
                AlertDialog.Builder alert = new AlertDialog.Builder((Context)Configurar.Contexto);
                alert.SetTitle("Atenção");
                alert.SetMessage(message);
                Dialog dialog = alert.Create();
                dialog.Show();
            }
            catch (Exception erro)
            {
                Toast.MakeText((Context)Configurar.Contexto, erro.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// On Xamarin.Android, MyDocuments resolves to the app's private files directory, so the
        /// returned path stays inside app storage. Path.Combine returns filename unchanged when it
        /// is already rooted.
        /// </summary>
        public string GetLocalFilePath(string filename)
        {
            string docFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            return Path.Combine(docFolder, filename);
        }
    }
}
