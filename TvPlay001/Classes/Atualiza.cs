/*
 * Loads the remote settings into the shared Configurar.Versao, downloads the channel list into
 * local storage, and signs stream URLs. InitApi calls InitVersao only while Versao.URLListaTV is
 * null. It then uses the URLs from those settings to replace the stored categories, subcategories
 * and videos. WMSAuth fetches signing data from a server whose host can come from the same
 * settings. Failures are turned into main-thread alerts, false results or the unchanged URL rather
 * than thrown exceptions.
 */
using Acr.UserDialogs;
using LiteDB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;
using TvPlay001.Models;
using Xamarin.Forms;

namespace TvPlay001.Classes
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class Atualiza
    {
        /// <summary>
        /// Returns true only when the request succeeds and the copy finishes without throwing. Each
        /// field is copied onto the existing Configurar.Versao instead of replacing the reference,
        /// so that object keeps its own Id. On an unsuccessful response it falls back to the stored
        /// record.
        /// </summary>
        public async Task<bool> InitVersao()
        {
            try
            {
                var client = new RestClient(Configurar.URLVersao);
                // Timeout is in milliseconds, so 30000 is 30 seconds.
                client.Timeout = 30000;
                var request = new RestRequest(Method.GET);
                request.AddHeader("Postman-Token", "7f46ec87-c950-4b40-b7de-97ecc3f9890f");
                request.AddHeader("cache-control", "no-cache");

                IRestResponse response = await client.ExecuteAsync(request);
                if (response.IsSuccessful)
                {
                    // A body of "null" deserializes to null, so the next line throws and the outer
                    // catch shows the "(ex)" alert and returns false.
                    Versao ver = JsonConvert.DeserializeObject<Versao>(response.Content);
                    Configurar.Versao.Message = ver.Message;
                    Configurar.Versao.Toast = ver.Toast;
                    Configurar.Versao.URL = ver.URL;
                    Configurar.Versao.URLAPK = ver.URLAPK;
                    Configurar.Versao.URLSite = ver.URLSite;
                    Configurar.Versao.Contato = ver.Contato;
                    Configurar.Versao.Force = ver.Force;
                    Configurar.Versao.VersaoApp = ver.VersaoApp;
                    Configurar.Versao.VersaoLista = ver.VersaoLista;
                    Configurar.Versao.VersaoListaFilme = ver.VersaoListaFilme;
                    Configurar.Versao.VersaoListaSerie = ver.VersaoListaSerie;
                    Configurar.Versao.URLListaTemp = ver.URLListaTemp;
                    Configurar.Versao.URLListaTV = ver.URLListaTV;
                    Configurar.Versao.URLListaTVCompleta = ver.URLListaTVCompleta;
                    Configurar.Versao.URLListaFilme = ver.URLListaFilme;
                    Configurar.Versao.URLListaSerie = ver.URLListaSerie;
                    Configurar.Versao.Lista = ver.Lista;
                    Configurar.Versao.User = ver.User;
                    Configurar.Versao.ListaPlayerExterno = ver.ListaPlayerExterno;
                    Configurar.Versao.HabilitarCompartilhamento = ver.HabilitarCompartilhamento;
                    Configurar.Versao.HabilitarPlayerExterno = ver.HabilitarPlayerExterno;
                    Configurar.Versao.Reward1 = ver.Reward1;
                    Configurar.Versao.Reward2 = ver.Reward2;
                    Configurar.Versao.Server = ver.Server;
                    Configurar.Versao.PedirCodigoAcesso = ver.PedirCodigoAcesso;
                    Configurar.Versao.CodigoAcesso = ver.CodigoAcesso;

                    try
                    {
                        // Replaces the raw User value copied above with its decoded form, and uses
                        // "n.TV" when the server sent nothing. Descriptografia returns an empty
                        // string on bad input, so a malformed value leaves User empty rather than
                        // raw.
                        Configurar.Versao.User = string.IsNullOrEmpty(ver.User) ? "n.TV" : Configurar.Descriptografia(ver.User);
                    }
                    catch
                    {

                    }

                    try
                    {
                        // ListaPlayerExterno is a JSON array carried inside a string field. If
                        // parsing throws, the shared list keeps its previous value, which may be
                        // null.
                        Configurar.ListaPlayerExterno = JsonConvert.DeserializeObject<List<PlayerExterno>>(ver.ListaPlayerExterno);
                    }
                    catch
                    {

                    }
                }
                else
                {
                    using (var versaoRepositorio = new Repositorio.Versao())
                    {
                        // Offline fallback: the shared settings become the first record of the
                        // Versao repository, although the method still reports failure.
                        Configurar.Versao = versaoRepositorio.First();
                    }

                    // Callers run this on a worker thread, and alerts are shown on the main thread.
                    var alerta = Application.Current?.MainPage == null ? null : Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("Info", "Não foi possível conectar no servidor.", "OK"));
                    if (alerta != null)
                    {
                        await alerta;
                    }
                    return false;
                }
            }
            catch
            {
                // Catches network, deserialization and null errors alike. The "(ex)" suffix tells
                // this path apart from an unsuccessful response.
                var alerta = Application.Current?.MainPage == null ? null : Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("Info", "Não foi possível conectar no servidor (ex).", "OK"));
                if (alerta != null)
                {
                    await alerta;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refreshes the local category, subcategory and video stores from the list URL in the
        /// settings. The loading dialog is hidden only on the two early returns.
        /// </summary>
        public async Task InitApi()
        {
            try
            {
               
                if (Configurar.Versao.URLListaTV == null)
                {
                    var conectou = await InitVersao();
                    if (!conectou)
                    {
                        UserDialogs.Instance.Loading().Hide();
                        return;

                    }
                }

                // Also covers settings that arrived successfully but carried no URLListaTV.
                if (Configurar.Versao.URLListaTV == null)
                {
                    var alerta = Application.Current?.MainPage == null ? null : Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("Info", "Não foi possível conectar no servidor.", "OK"));
                    if (alerta != null)
                    {
                        await alerta;
                    }
                    UserDialogs.Instance.Loading().Hide();
                    return;
                }
                else
                {

                    // URLListaTV only gates this branch. The download itself uses
                    // URLListaTVCompleta, or URLListaTemp when Lista is exactly "TEMP3".
                    var URLReserva = Configurar.Versao.URLListaTVCompleta;

                    if (Configurar.Versao.Lista == "TEMP3")
                    {
                        URLReserva = Configurar.Versao.URLListaTemp;
                    }

                    var client = new RestClient(URLReserva);

                    client.Timeout = 30000;
                    var request = new RestRequest(Method.GET);
                    request.AddHeader("cache-control", "no-cache");
                    IRestResponse response = await client.ExecuteAsync(request);


                    if (response.IsSuccessful)
                    {
                        var videos = JsonConvert.DeserializeObject<List<Video>>(response.Content);
                        // Stored data is cleared only for a non-empty list. An empty list makes
                        // Find return null, and the Name access below throws into the catch.
                        if (videos.Count > 0)
                        {
                            using (var repositorio = new Repositorio.Video())
                            {
                                repositorio.DeleteAll();
                            }
                            using (var subCategoriaRepositorio = new Repositorio.SubCategoria())
                            {
                                subCategoriaRepositorio.DeleteAll();
                            }
                            using (var categoriaRepositorio = new Repositorio.Categoria())
                            {
                                categoriaRepositorio.DeleteAll();
                            }

                        }

                        // The list carries two marker entries. Id "-1" holds a JSON array of
                        // categories in Name, and Id "-2" holds a JSON array of subcategories.
                        // Both are removed so that only real videos are stored. If either marker
                        // is missing, the exception comes after the tables were cleared, so they
                        // stay empty.
                        Video itemCategory = videos.Find(m => m.Id.Equals("-1"));
                        var categorias = JsonConvert.DeserializeObject<List<Category>>(itemCategory.Name);
                        videos.Remove(itemCategory);

                        Video itemSubCategory = videos.Find(m => m.Id.Equals("-2"));
                        var subCategorias = JsonConvert.DeserializeObject<List<SubCategory>>(itemSubCategory.Name);
                        videos.Remove(itemSubCategory);

                        using (var categoriaRepositorio = new Repositorio.Categoria())
                        {
                            categoriaRepositorio.InsertAll(categorias);
                        }

                        using (var subCategoriaRepositorio = new Repositorio.SubCategoria())
                        {
                            subCategoriaRepositorio.InsertAll(subCategorias);
                        }

                        using (var repositorio = new Repositorio.Video())
                        {
                            repositorio.InsertAll(videos);

                        }
                    }
                }
            }
            catch
            {
                var alerta = Application.Current?.MainPage == null ? null : Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("Info", "Não foi possível conectar no servidor (ex).", "OK"));
                if (alerta != null)
                {
                    await alerta;
                }
            }
        }

        /// <summary>
        /// Returns the URL unchanged when it already contains "?return", when the request fails, or
        /// on any exception. That includes bad Base64, fewer than five fields or a non-numeric
        /// validity.
        /// </summary>
        public async Task<string> WMSAuth(string url)
        {
            try
            {
                if (!url.Contains("?return"))
                {
                    string Servidor = "http://203.0.113.10/auth.php";
                    if (!string.IsNullOrEmpty(Configurar.Versao.Server))
                    {
                        // Only the host part of the default endpoint is swapped for the configured
                        // Server value.
                        Servidor = Servidor.Replace("203.0.113.10", Configurar.Versao.Server);
                    }
                    var client = new RestClient(Servidor);
                    var request = new RestRequest(Method.GET);
                    request.AddHeader("Postman-Token", "212bf38d-a23e-443e-a922-7fce1ea852ec");
                    request.AddHeader("cache-control", "no-cache");
                    IRestResponse response = await client.ExecuteAsync(request);
                    if (response.IsSuccessful)
                    {
                        // The body is Base64-encoded twice. After decoding and removing newlines
                        // it splits on '|' into at least five fields: [0] server time, [1]
                        // host:port, [2] IP for the hash, [3] validity in minutes, [4] the prefix
                        // that replaces "password-".
                        var resultado = Configurar.Base64Decode(Configurar.Base64Decode(response.Content)).Replace("\n", "").Split('|');
                        string ResultadoAssinatura = Configurar.BuildProtectedURLWithValidity("WMS_AUTH_PASSWORD", resultado[2], Convert.ToInt32(resultado[3]), resultado[0]);
                        url = url.Replace("password-", resultado[4] + "-");
                        return url.Replace("0.0.0.0:0000", resultado[1]) + ResultadoAssinatura;
                    }
                    else
                    {
                        return url;
                    }
                }
                else
                {
                    return url;
                }
            }
            catch
            {
                return url;
            }
        }
    }
}
