/*
 * Shows the saved favorites and opens the video list for the subcategory of the tapped one. The
 * constructor sets the banner ad unit and binds a FavoritoViewModel. Each appearance reloads the
 * items and shows either the list or the no-favorites label. A tap finds the video by the
 * favorite's Name, then the subcategory by that video's TvgId. It then either starts a rewarded ad
 * or shows an interstitial and pushes VideosPage.
 */
using Xamarin.Forms;
using TvPlay001.Models;
using TvPlay001.Views;
using TvPlay001.ViewModels;
using TvPlay001.Repositorio;

using Xamarin.Forms.Xaml;

namespace TvPlay001.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoritoPage : ContentPage
    {
        FavoritoViewModel viewModel;

        public FavoritoPage()
        {
            InitializeComponent();

            adMobBanner.AdUnitId = Classes.Configurar.BannerId;
            BindingContext = viewModel = new FavoritoViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.LoadItemsCommand.Execute(null);
            // Visibility is decided right after Execute returns, so it reflects whatever Items
            // holds at that moment; with zero items the list is hidden and LabelSemFavorito is
            // shown.
            ItemsListView.IsVisible = viewModel.Items.Count > 0;
            LabelSemFavorito.IsVisible = !ItemsListView.IsVisible;
        }

        async void Handle_ItemTappedAsync(object sender, ItemTappedEventArgs e)
        {

            var item = (TvPlay001.Models.Favorito)e.Item;
            if (item == null)
            {
                return;
            }

            // Clearing the selection lets the same row be tapped again after coming back.
            ItemsListView.SelectedItem = null;

            TvPlay001.Models.Video video = null;
            using (var videoRepositorio = new TvPlay001.Repositorio.Video())
            {

                video = videoRepositorio.First(item.Name);

            }

            TvPlay001.Models.SubCategory subCategoria;
            using (var subCategoriaRepositorio = new TvPlay001.Repositorio.SubCategoria())
            {

                subCategoria = subCategoriaRepositorio.First(video.TvgId);

            }

            // The non-short-circuit & still needs both: Reward2 enabled on the version and no
            // recorded reward error.
            if (Classes.Configurar.Versao.Reward2 & (!Classes.Configurar.ErroReward))
            {
                // This branch does not navigate here; the page code 5 and the subcategory are left
                // in Configurar for the reward flow.
                Classes.Configurar.PaginaReward = 5;
                Classes.Configurar.ObjetoPaginaReward = subCategoria;

                await DependencyService.Get<Controles.IAdmobInterstitialAds>().Reward();                
            }
            else
            {
                await DependencyService.Get<Controles.IAdmobInterstitialAds>().Display(Classes.Configurar.InterstitialAdId);

                await Navigation.PushAsync(new VideosPage(new VideoViewModel(subCategoria)));
            }

            // Reloads the list after the ad and navigation have completed.
            viewModel.LoadItemsCommand.Execute(null);
        }
    }
}
