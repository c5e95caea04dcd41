/*
 * Static state shared across the app: ad unit ids, reward flags, the current Versao settings, the
 * external player list and storage paths. The static constructor sets the title and version
 * number, creates an empty Versao, and takes the settings URL from the TVPLAY_URL_VERSAO
 * environment variable when it is set. The helpers reverse strings, undo layered Base64, and build
 * the signed query string used by WMSAuth.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using TvPlay001.Models;
using Xamarin.Forms;

namespace TvPlay001.Classes
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public static class Configurar
    {
        public static string AppId { get { return "ADMOB_APP_ID"; } }
        public static string BannerId { get { return "ADMOB_BANNER_ID"; } }
        public static string InterstitialAdId { get { return "ADMOB_INTERSTITIAL_ID"; } }
        public static string PremiadoAdId { get { return "ADMOB_REWARDED_ID"; } }
        public static int PaginaReward { get; set; }
        public static object ObjetoPaginaReward { get; set; }
        public static bool ErroReward { get; set; }
        public static TvPlay001.ViewModels.ItemsViewModel itemsViewModel { get; set; }
        public static Versao Versao { get; set; }
        public static Compartilhamento Compartilhamento { get; set; }
        public static string Titulo { get; set; }
        public static object Contexto { get; set; }
        public static string LocalDBPath { get; set; }
        public static string LocalLiteDBPath { get; set; }
        public static string URLVersao { get; set; }
        public static int NumeroDaVersao { get; set; }
        public static bool VersaoCompleta { get; set; }
        public static string StatusSenha { get; set; }

        public static List<TvPlay001.Models.PlayerExterno> ListaPlayerExterno { get; set; }

        public static DateTime DataPublicacao { get; set; }


        public static SubCategory PesquisaSubCategoria { get; set; }

        static Configurar()
        {
            Titulo = "TvPlay Online";
            NumeroDaVersao = 6;
            // Starts non-null so that InitApi can read URLListaTV before any settings have loaded.
            Versao = new Models.Versao();
            URLVersao = Environment.GetEnvironmentVariable("TVPLAY_URL_VERSAO") ?? "https://pastebin.com/raw/PASTE_ID";
            // Invariant culture keeps the day/month order independent of the device locale.
            DataPublicacao = DateTime.ParseExact("15/10/2020 19:00:00", "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }



        /// <summary>
        /// Undoes four Base64 layers. The text is reversed before the first, second and fourth
        /// decodes, and a marker substring is removed before the last one. Any failure yields an
        /// empty string.
        /// </summary>
        public static string Descriptografia(string Texto)
        {
            try
            {
                var bytes = Convert.FromBase64String(Inverter(Texto));
                bytes = Convert.FromBase64String(Inverter(Encoding.UTF8.GetString(bytes)));
                bytes = Convert.FromBase64String(Encoding.UTF8.GetString(bytes));
                bytes = Convert.FromBase64String(Inverter(Encoding.UTF8.GetString(bytes)).Replace("ush63nshgrdf", ""));
                return Encoding.UTF8.GetString(bytes);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Reverses by UTF-16 code unit, so "abc" becomes "cba". A null argument throws at
        /// Texto.Length.
        /// </summary>
        public static string Inverter(string Texto)
        {
            string result = "";
            for (int i = Texto.Length; i > 0; i--)
            {
                result += Texto.Substring(i - 1, 1);
            }
            return result;
        }

        /// <summary>
        /// Hashes ip + password + date_time + valid, casting each char to a byte, which drops the
        /// high bits of chars above 255. The MD5 digest is Base64-encoded into a query string,
        /// which is Base64-encoded again. For example, valid=20 puts "&amp;validminutes=20" in that
        /// inner string.
        /// </summary>
        public static string BuildProtectedURLWithValidity(string password, string ip, int valid, string date_time)
        {
            string hash_string = ip + password + date_time + valid.ToString();
            byte[] myBytes = new byte[hash_string.Length];
            int i = 0;
            foreach (char character in hash_string)
            {
                myBytes[i++] = (byte)character;
            }
            byte[] myBytes1 = new MD5CryptoServiceProvider().ComputeHash(myBytes);
            String hash_value = Convert.ToBase64String(myBytes1);
            string urlRaw = "server_time=" + date_time + "&hash_value=" + hash_value + "&validminutes=" + valid.ToString();
            string URL = Convert.ToBase64String(Encoding.UTF8.GetBytes(urlRaw));
            return "?wmsAuthSign=" + URL;
        }

        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        public static string Base64Decode(string base64EncodedData)
        {
            // Throws FormatException on invalid input. WMSAuth relies on its own catch for that.
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
