/*
 * Declares asynchronous initialisation from a PlayerPath, email and link sharing, and a boolean
 * package lookup.
 */
using System;
using System.Threading.Tasks;
using TvPlay001.Models;
using Xamarin.Forms.Internals;

namespace TvPlay001.Controles {
    
    /// <summary>
    /// Keeps all members from being removed by the linker.
    /// </summary>
    [Preserve(AllMembers = true)]
    public interface ITeste {
        Task Init(PlayerPath path);
        void ShareEmail(String title, String status);
        void ShareLink(string title, string status, string link);
        Task<Boolean> GetPackage(string nome, String pack);

    }
}
