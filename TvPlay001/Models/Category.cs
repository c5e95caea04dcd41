/*
 * Category record keyed by Id, parsed by InitApi from the list's "-1" entry and stored.
 */
namespace TvPlay001.Models
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class Category
    {
        [System.ComponentModel.DataAnnotations.Key]
        public string Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string Tab { get; set; }
        public string TvgMsg { get; set; }
    }
}
