/*
 * Entry of the downloaded list, keyed by Id. The entries with Id "-1" and "-2" are markers whose
 * Name holds category or subcategory JSON instead of a title, and InitApi removes them before
 * storing.
 */
using System;

namespace TvPlay001.Models
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class Video : IDisposable
    {
        [System.ComponentModel.DataAnnotations.Key]
        public string Id { get; set; }
        public string Image { get; set; }
        public string IdCategory { get; set; }
        public string category { get; set; }
        public string Name { get; set; }
        public string url { get; set; }
        public string Tab { get; set; }
        public string TvgId { get; set; }
        public string TvgMsg { get; set; }


        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
