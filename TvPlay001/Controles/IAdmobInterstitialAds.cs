/*
 * Async contract with Display, which takes an ad id, and a parameterless Reward.
 */
using System.Threading.Tasks;

namespace TvPlay001.Controles
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public interface IAdmobInterstitialAds
    {
        Task Display(string adId);

        Task Reward();
    }
}
