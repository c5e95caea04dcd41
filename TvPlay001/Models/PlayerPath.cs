/*
 * Has the same fields as PlayerExterno plus a Favorito, so it can carry either a video or a saved
 * favorite. Dispose only suppresses finalization.
 */
using System;

namespace TvPlay001.Models
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class PlayerPath : IDisposable
    {
        public string Player { get; set; }
        public string Pacote { get; set; }
        public string URL { get; set; }
        public Video Video { get; set; }
        public Favorito Favorito { get; set; }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
