/*
 * Runs a video search page. Submitting the search bar shows an interstitial ad and a loading
 * dialog, waits two seconds, then passes the typed text to the view model as the filter. It runs
 * the search load, shows the view model's results in the list and clears the box. Tapping a result
 * either hands it to the reward-ad flow or shows an interstitial and opens its videos.
 */
using System;
using TvPlay001.Classes;
using TvPlay001.Controles;
using TvPlay001.Models;
using TvPlay001.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TvPlay001.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PesquisaPage : ContentPage
    {
        ItemsViewModel viewModel;
        void SearchBarPesquisa()
        {
            // The lambda reads the viewModel field when the command runs, so it can be wired up
            // before the constructor assigns viewModel.
            searchBarPesquisa.SearchCommand = new Command(async () =>
            {
                await DependencyService.Get<IAdmobInterstitialAds>().Display(Configurar.InterstitialAdId);
                global::Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Pesquisando");
                await System.Threading.Tasks.Task.Delay(2000);
                viewModel.FiltroVideo = searchBarPesquisa.Text;
                viewModel.ExecuteLoadPesquisaCommand();
                MediaList.ItemsSource = viewModel.Pesquisa;
                // The filter has already been copied to the view model, so clearing the box here
                // does not change the results just bound.
                searchBarPesquisa.Text = string.Empty;
                global::Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            });
        }

        public PesquisaPage()
        {
            InitializeComponent();
            adMobBanner.AdUnitId = Configurar.BannerId;
            SearchBarPesquisa();
            BindingContext = viewModel = new ItemsViewModel();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            searchBarPesquisa.Focus();
        }
        async void Handle_PesquisaVideoTappedAsync(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as SubCategory;
            if (item == null)
                return;

            // Clearing the selection removes the highlight from the tapped row.
            MediaList.SelectedItem = null;
            // On the reward path, page code 5 and the tapped item are stored in Configurar and the
            // method returns. VideosPage is not pushed from this method in that case.
            if (Configurar.Versao.Reward2 && !Configurar.ErroReward)
            {
                Configurar.PaginaReward = 5;
                Configurar.ObjetoPaginaReward = item;
                await DependencyService.Get<IAdmobInterstitialAds>().Reward();
                return;
            }
            await DependencyService.Get<IAdmobInterstitialAds>().Display(Configurar.InterstitialAdId);
            await Navigation.PushAsync(new VideosPage(new VideoViewModel(item)));
        }
    }
}
