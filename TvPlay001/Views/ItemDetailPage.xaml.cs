/*
 * Lists SubCategory items from an ItemDetailViewModel and opens VideosPage for the tapped one. The
 * list can be gated behind an entered code. When constructed with liberaComSenha true, the code
 * prompt is shown and OnAppearing does not load items until OnCodigoValidar accepts the code.
 * Otherwise every appearance reloads the list. Taps choose between a rewarded ad, which stores the
 * subcategory in Configurar, and an interstitial followed by navigation.
 */
using System;
using Xamarin.Forms;
using TvPlay001.Models;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using TvPlay001.Classes;

namespace TvPlay001.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetailPage : ContentPage
    {
        TvPlay001.ViewModels.ItemDetailViewModel viewModel;
        public bool LiberarComSenha { get; set; }

        public ItemDetailPage(TvPlay001.ViewModels.ItemDetailViewModel viewModel, bool liberaComSenha = false)
        {
            InitializeComponent();

            // The ad unit and the code gate are set only in this constructor, not in the
            // parameterless one.
            adMobBanner.AdUnitId = Configurar.BannerId;
            LiberarComSenha = liberaComSenha;
            LiberarSenha.IsVisible = liberaComSenha;
            
            BindingContext = this.viewModel = viewModel;
        }

        public ItemDetailPage()
        {     

            InitializeComponent();
            
        }
        

        /// <summary>
        /// Returns the first Versao record, and the repository is disposed as soon as that record
        /// is returned.
        /// </summary>
        public TvPlay001.Models.Versao RetVersao()
        {
            using (var versaoRepositorio = new TvPlay001.Repositorio.Versao())
            {

                return versaoRepositorio.First();

            }
        }

        

        protected override async void OnAppearing()
        {
            base.OnAppearing();


            // With the code gate on, items are loaded only after the code is accepted, not on
            // appearance.
            if (!LiberarComSenha)
                viewModel.LoadItemsCommand.Execute(null);
        }

        private async Task Refresh_()
        {

            // Shows a loading dialog, waits 500 milliseconds, then awaits Atualiza.InitApi.
            Acr.UserDialogs.UserDialogs.Instance.Loading("Aguarde, atualizando a lista");

            await Task.Delay(500);

            Atualiza atualiza = new Atualiza();

            await atualiza.InitApi();
        }

        private async void OnCodigoValidar(object sender, EventArgs e)
        {


            // alerta                
            if (EntrySenha.Text == null || EntrySenha.Text.ToUpper() != "ANN86")
            {
                // A null entry, or text whose upper-cased form differs from the fixed code, is
                // rejected, so lowercase input of the right code still passes.
                await DisplayAlert(Configurar.Titulo, "Código inválido", "OK");
                return;
            }

            // Hiding the prompt and loading here is what fills the list that OnAppearing skipped.
            LiberarSenha.IsVisible = false;
            viewModel.LoadItemsCommand.Execute(null);


        }

        async void Handle_ItemTappedAsync(object sender, ItemTappedEventArgs e)
        {
            var item = (SubCategory)e.Item;

            if (item == null)
            {
                return;
            }


            // Clearing the selection allows the same subcategory to be tapped again.
            ItemsListView.SelectedItem = null;


            // 'Reward', para liberar anúncios em vídeo 'Rewarded'
            if (TvPlay001.Classes.Configurar.Versao.Reward2 & (!Classes.Configurar.ErroReward))
            {
                // No navigation happens in this branch; page code 5 and the tapped subcategory
                // stay in Configurar for the reward flow.
                Classes.Configurar.PaginaReward = 5;
                Classes.Configurar.ObjetoPaginaReward = item;

                await DependencyService.Get<Controles.IAdmobInterstitialAds>().Reward();
            }
            else
            {                
                // 'Normal', para liberar anúncios 'InterstitialAds'
                await DependencyService.Get<Controles.IAdmobInterstitialAds>().Display(Classes.Configurar.InterstitialAdId);

                await Navigation.PushAsync(new VideosPage(new TvPlay001.ViewModels.VideoViewModel(item)));
            }


        }       


    }
}
