/*
 * Runs the main category list page. The page and other code share one ItemsViewModel through
 * Configurar.itemsViewModel. On the first appearance with an empty list, it fetches the server
 * version record on a separate thread. From there it may send the user to an APK download, refresh
 * the list when the stored record is missing or stale, and save the server fields locally. Tapped
 * categories are routed by name and Id to a password prompt, the full-version page, external URIs,
 * a share popup or detail pages, mostly through either a rewarded ad or an awaited interstitial
 * followed by a direct push.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TvPlay001.Models;
using TvPlay001.Views;
using TvPlay001.ViewModels;
using TvPlay001.Repositorio;
using XF.Material.Forms.UI.Dialogs;
using TvPlay001.Controles;
using Rg.Plugins.Popup.Services;
using TvPlay001.Classes;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Acr.UserDialogs;

namespace TvPlay001.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ItemsPage : ContentPage
	{
		
		public ItemsPage()
		{
			InitializeComponent ();
            // The banner's ad unit is set right after InitializeComponent, because that call
            // creates adMobBanner.
            adMobBanner.AdUnitId = Configurar.BannerId;
			var item = new ItemsViewModel();
            // The view model is kept in Configurar.itemsViewModel as well as being the
            // BindingContext, so OnAppearing and its background thread reload the very list this
            // page displays.
            Configurar.itemsViewModel = item;
			BindingContext = item;
            

            // Search is the only primary toolbar item; every other entry is secondary and appears
            // in the order added here.
            ToolbarItem toolbarPesquisa = new ToolbarItem();
            toolbarPesquisa.Icon = "search.png";
            toolbarPesquisa.Order = ToolbarItemOrder.Primary;
            toolbarPesquisa.Clicked += Pesquisa_Clicked;
            this.ToolbarItems.Add(toolbarPesquisa);

            ToolbarItem toolbarAtualizacao = new ToolbarItem();
            toolbarAtualizacao.Text = "Atualizar";
            toolbarAtualizacao.Order = ToolbarItemOrder.Secondary;
            toolbarAtualizacao.Clicked += Refresh_Clicked;
            this.ToolbarItems.Add(toolbarAtualizacao);


            // Share, rate, contact and full-version entries appear only once the current time is
            // past Configurar.DataPublicacao; before that the secondary menu holds just refresh
            // and privacy.
            if (DateTime.Now > Configurar.DataPublicacao)
            {
                ToolbarItem toolbarShare = new ToolbarItem();
                toolbarShare.Text = "Compartilhar";
                toolbarShare.Order = ToolbarItemOrder.Secondary;
                toolbarShare.Clicked += ToolbarShare_Clicked;
                this.ToolbarItems.Add(toolbarShare);

                ToolbarItem toolbarAvaliar = new ToolbarItem();
                toolbarAvaliar.Text = "Avaliar";
                toolbarAvaliar.Order = ToolbarItemOrder.Secondary;
                toolbarAvaliar.Clicked += toolbarAvaliar_Clicked;
                this.ToolbarItems.Add(toolbarAvaliar);


                ToolbarItem toolbarContato = new ToolbarItem();
                toolbarContato.Text = "Entre em contato";
                toolbarContato.Order = ToolbarItemOrder.Secondary;
                toolbarContato.Clicked += ToolbarContato_Clicked;
                this.ToolbarItems.Add(toolbarContato);


                // The full-version entry is offered only while VersaoCompleta is false.
                if (!Configurar.VersaoCompleta)
                {
                    ToolbarItem toolbarApk = new ToolbarItem();
                    toolbarApk.Text = "Versão completa";
                    toolbarApk.Order = ToolbarItemOrder.Secondary;
                    toolbarApk.Clicked += ToolbarApk_Clicked;
                    this.ToolbarItems.Add(toolbarApk);
                }


            }

            // The privacy entry is added whatever the date or version, always as the last item.
            ToolbarItem toolbarPrivacidade = new ToolbarItem();
            toolbarPrivacidade.Text = "Política de privacidade";
            toolbarPrivacidade.Order = ToolbarItemOrder.Secondary;
            toolbarPrivacidade.Clicked += Privacidade_Clicked;
            this.ToolbarItems.Add(toolbarPrivacidade);


        }



        /// <summary>
        /// Reads the first locally stored version record, which OnAppearing compares with the
        /// server's; callers treat a null result as no record stored yet. The repository is
        /// disposed as soon as the read returns.
        /// </summary>
        public Models.Versao RetVersao()
        {
            using (var db = new Repositorio.Versao())
            {
                return db.First();
            }
        }

        protected override async void OnAppearing()
		{
			base.OnAppearing();
            
			// The startup sequence runs only while the list is empty, so revisiting the page after
			// a load skips it. A forced update clears the list and returns before saving anything,
			// so that case runs again on the next appearance.
			if (Configurar.itemsViewModel.Items.Count == 0)
			{
                // The load command runs before the connectivity test, so it is attempted even when
                // offline.
                Configurar.itemsViewModel.LoadItemsCommand.Execute(null);
                
                // Offline, the user gets an alert, the loading indicator is dismissed and the
                // server is never contacted.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    await (Xamarin.Forms.Application.Current?.MainPage?.DisplayAlert("Info", "A conexão com a internet aparenta estar offline", "OK") ?? Task.CompletedTask);
                    UserDialogs.Instance.Loading().Hide();
                    return;
                }

				// The network work runs off the UI thread, and OnAppearing returns without waiting
				// for it. Because the lambda is async, the thread ends at its first await, and
				// with no synchronization context the rest continues on the thread pool. That is
				// why UI changes below go through InvokeOnMainThreadAsync.
				new Thread(async () =>
				{

                    // A false result stops here, leaving the stored record and the displayed list
                    // unchanged.
                    var conectou = await new Atualiza().InitVersao();
                    if (!conectou)
                    {
                        UserDialogs.Instance.Loading().Hide();
                        return;
                    }


                    // Example: an installed NumeroDaVersao of 5 against a server VersaoApp of 6
                    // enters this branch; 6 against 6 does not.
                    if (Configurar.NumeroDaVersao < Configurar.Versao.VersaoApp)
                    {
                        // A forced update empties the list and opens the APK URL, skipping the
                        // list refresh and the record update below.
                        if (Configurar.Versao.Force)
                        {
                            // The bound list is changed on the main thread, as are the alert and
                            // the reloads below.
                            await Device.InvokeOnMainThreadAsync(() => Configurar.itemsViewModel.Items.Clear());

                            Device.OpenUri(new Uri(Configurar.Versao.URLAPK));
                            UserDialogs.Instance.Loading().Hide();
                            return;
                        }
                        else
                        {
                            // The prompt runs on the main thread and its answer is brought back
                            // here. Answering no falls through to the list check, so the current
                            // version keeps working.
                            bool resp = await Device.InvokeOnMainThreadAsync(() => DisplayAlert(Configurar.Titulo, "Temos uma nova versão do aplicativo disponível. Deseja atualizar agora?", "Sim", "Não"));

                            if (resp)
                            {
                                Device.OpenUri(new Uri(Configurar.Versao.URLAPK));
                                UserDialogs.Instance.Loading().Hide();
                                return;
                            }
                        }
                    }


                    

                    // Example: a stored VersaoLista of 3 against a server value of 4 triggers a
                    // refresh. Both at 4 with ten items loaded skips it, while fewer than four
                    // items forces one whatever the versions.
                    var ret = RetVersao();
                    if (ret == null || Configurar.itemsViewModel.Items.Count < 4 || ret.VersaoLista < Configurar.Versao.VersaoLista)
                    {
                        await Refresh_();
                    }



                    // Every server field is copied onto the stored record after any refresh, so
                    // the next start compares against what was just downloaded. With no record
                    // stored, a new one is created for it.
                    if (ret == null)
                        using (var db = new Repositorio.Versao())
                            db.Insert(ret = new Models.Versao());
                    ret.Message = Configurar.Versao.Message;
                    ret.Toast = Configurar.Versao.Toast;
                    ret.VersaoApp = Configurar.Versao.VersaoApp;
                    ret.VersaoLista = Configurar.Versao.VersaoLista;
                    ret.Force = Configurar.Versao.Force;
                    ret.URL = Configurar.Versao.URL;
                    ret.URLAPK = Configurar.Versao.URLAPK;
                    ret.Contato = Configurar.Versao.Contato;
                    ret.Lista = Configurar.Versao.Lista;
                    ret.URLListaTV = Configurar.Versao.URLListaTV;
                    ret.URLListaTemp = Configurar.Versao.URLListaTemp;
                    ret.User = Configurar.Versao.User;
                    ret.Server = Configurar.Versao.Server;
                    ret.PedirCodigoAcesso = Configurar.Versao.PedirCodigoAcesso;
                    ret.CodigoAcesso = Configurar.Versao.CodigoAcesso;
                    using (var db = new Repositorio.Versao())
                    {
                        db.Update(ret);
                    }
                    // The bound list is reloaded on the main thread after any refresh, and then
                    // the loading indicator shown by Refresh_ is closed.
                    await Device.InvokeOnMainThreadAsync(() => Configurar.itemsViewModel.LoadItemsCommand.Execute(null));
                    UserDialogs.Instance.HideLoading();
                    if (Configurar.Versao.HabilitarCompartilhamento && Configurar.VersaoCompleta)
                    {

                        // The share popup shows at most once per 24 hours, and only when sharing
                        // is enabled and this is the full version. Example: last viewed 25 hours
                        // ago shows it; 23 hours ago skips it. The view time is saved before the
                        // popup is pushed.
                        if (Configurar.Compartilhamento.Visualizou < DateTime.Now.AddHours(-24))
                        {
                            using (var db = new Repositorio.Compartilhamento())
                            {
                                Configurar.Compartilhamento.Visualizou = DateTime.Now;
                                db.Update(Configurar.Compartilhamento);
                            }
                            await PopupNavigation.Instance.PushAsync(new CompartilharPage(), true);
                        }
                    }
                }).Start();
				
			}

        }

        /// <summary>
        /// The values set for PaginaReward in this page pair 1 with search, 3 with item detail and
        /// 4 with favorites, matching the pages pushed in the non-reward branches. On the reward
        /// path this handler pushes nothing itself.
        /// </summary>
        async void Pesquisa_Clicked(object sender, EventArgs e)
        {
            if (Configurar.Versao.Reward1 && !Configurar.ErroReward)
            {
                Configurar.PaginaReward = 1;
                await DependencyService.Get<IAdmobInterstitialAds>().Reward();
            }
            else
            {
                await DependencyService.Get<IAdmobInterstitialAds>().Display(Configurar.InterstitialAdId);
                await Navigation.PushAsync(new PesquisaPage());
            }
		
        }

        /// <summary>
        /// Offline, only the alert is shown. Otherwise the refresh and reload run on a separate
        /// thread, as in the startup path, and the indicator from Refresh_ is hidden after the list
        /// reloads.
        /// </summary>
        async void Refresh_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await (Xamarin.Forms.Application.Current?.MainPage?.DisplayAlert("Info", "A conexão com a internet aparenta estar offline", "OK") ?? Task.CompletedTask);
                return;
            }

            new Thread(async ()=>
            {
                await Refresh_();

                await Device.InvokeOnMainThreadAsync(() => Configurar.itemsViewModel.LoadItemsCommand.Execute(null));
                UserDialogs.Instance.HideLoading();
            }).Start();
        }


        /// <summary>
        /// Shows the loading indicator and waits 500 ms before calling InitApi. It never hides the
        /// indicator, so every caller does that after reloading the list.
        /// </summary>
        async Task Refresh_()
        {
            UserDialogs.Instance.ShowLoading("Aguarde");
            await Task.Delay(500);
            await new Atualiza().InitApi();
        }

        void Privacidade_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://privacidade.example/politica"));
        }

        /// <summary>
        /// A null or empty Contato produces an alert instead of an attempt to build a URI from it.
        /// </summary>
        async void ToolbarContato2_Clicked(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Configurar.Versao.Contato))
            {
                await DisplayAlert(Configurar.Titulo, "Indisponível no momento", "OK");
            }
            else
            {
                Device.OpenUri(new Uri(Configurar.Versao.Contato));
            }
        }

        /// <summary>
        /// Behaves the same as ToolbarApk_Clicked: it sets PaginaReward to 2 and pushes the
        /// full-version page directly, with no ad shown.
        /// </summary>
        async void ToolbarContato_Clicked(object sender, EventArgs e)
        {
            Configurar.PaginaReward = 2;
            await Navigation.PushAsync(new VersaoCompletaPage());
        }

        async void ToolbarShare_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PushAsync(new CompartilharPage(), true);
        }

        void toolbarAvaliar_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(Configurar.Versao.URL));
        }

        async void ToolbarApk_Clicked(object sender, EventArgs e)
        {
            Configurar.PaginaReward = 2;
            await Navigation.PushAsync(new VersaoCompletaPage());
        }

        async void Handle_ItemTappedAsync(object sender, ItemTappedEventArgs e)
		{
			// Anything that is not a Category is ignored.
			var item = e.Item as Category;
			if (item == null)
				return;

			// Clearing the selection removes the highlight and lets the same row be tapped again.
			ItemsListView.SelectedItem = null;

            // Names containing an asterisk are password-locked. This test comes before the
            // full-version check, so such names never reach it. With no stored password the user
            // registers one: an empty first entry ends the tap, and a mismatched confirmation
            // shows an alert without storing anything.
            if (item.Name.Contains("*"))
            {
                using (var db = new Repositorio.Senha())
                {
                    if (db.Find() == null)
                    {
                        var inputSenha = await MaterialDialog.Instance.InputAsync("Cadastre sua senha", "Cadastre uma senha para continuar.", "", "senha", "OK", "Cancelar");
                        if (string.IsNullOrEmpty(inputSenha))
                            return;

                        var inputSenha2 = await MaterialDialog.Instance.InputAsync("Confirme sua senha", "", "", "senha", "OK", "Cancelar");

                        if (inputSenha == inputSenha2)
                        {
                            // The password is stored only when both entries match, and the
                            // category then opens at once.
                            db.Insert(new Models.Senha { value = inputSenha });

                            if (Configurar.Versao.Reward1 && !Configurar.ErroReward)
                            {
                                Configurar.PaginaReward = 3;
                                Configurar.ObjetoPaginaReward = item;
                                await DependencyService.Get<IAdmobInterstitialAds>().Reward();
                            }
                            else
                            {
                                await DependencyService.Get<IAdmobInterstitialAds>().Display(Configurar.InterstitialAdId);
                                await Navigation.PushAsync(new ItemDetailPage(new ItemDetailViewModel(item), false));
                            }
                        }
                        else
                        {
                            await DisplayAlert(Configurar.Titulo, "As senhas não são iguais. Tente novamente!", "OK");
                        }

                    }
                    else
                    {
                        var inputSenha = await MaterialDialog.Instance.InputAsync("Digite sua senha", "", "", "senha", "OK", "Cancelar");

                        // The stored value is read again and compared by plain string equality; a
                        // mismatch only shows an alert.
                        if (db.Find().value == inputSenha)
                        {
                            if (Configurar.Versao.Reward1 && !Configurar.ErroReward)
                            {
                                Configurar.PaginaReward = 3;
                                Configurar.ObjetoPaginaReward = item;
                                await DependencyService.Get<IAdmobInterstitialAds>().Reward();
                            }
                            else
                            {
                                await DependencyService.Get<IAdmobInterstitialAds>().Display(Configurar.InterstitialAdId);
                                await Navigation.PushAsync(new ItemDetailPage(new ItemDetailViewModel(item), false));
                            }
                        }
                        else
                        {
                            await DisplayAlert(Configurar.Titulo, "Senha incorreta!", "OK");
                        }
                    }
                }
            }
            else
            {
                // Without the full version, the live-football category and any name containing #
                // send the user to the full-version page instead.
                if ((item.Name.Equals("ESPORTE/FUTEBOL AO VIVO") || item.Name.Contains("#")) && !Configurar.VersaoCompleta)
                {
                    ToolbarApk_Clicked(null, null);
                    return;
                }

                // Favorites uses reward page 4 and opens FavoritoPage rather than a detail page.
                if (item.Id == "IDFavoritos")
                {
                    if (Configurar.Versao.Reward1 && !Configurar.ErroReward)
                    {
                        Configurar.PaginaReward = 4;
                        Configurar.ObjetoPaginaReward = item;
                        await DependencyService.Get<IAdmobInterstitialAds>().Reward();
                    }
                    else
                    {
                        await DependencyService.Get<IAdmobInterstitialAds>().Display(Configurar.InterstitialAdId);
                        await Navigation.PushAsync(new FavoritoPage());
                    }
                }
                else if (item.Id == "IDSITE")
                {
                    Device.OpenUri(new Uri(Configurar.Versao.URLSite));
                }
                else if (item.Id == "IDWHATSAPP")
                {
                    await PopupNavigation.Instance.PushAsync(new CompartilharPage(), true);
                }
                else if (item.Id == "IDOPENURI1" || item.Id == "IDOPENURI2" || item.Id == "IDOPENURI3" || item.Id == "IDOPENURI4" || item.Id == "IDOPENURI5" || item.Id == "IDOPENURI6" || item.Id == "IDOPENURI7" || item.Id == "IDOPENURI8" || item.Id == "IDOPENURI9" || item.Id == "IDOPENURI10")
                {
                    // For these ten Ids, the item's Image value is used as the URI to open rather
                    // than shown as a picture.
                    Device.OpenUri(new Uri(item.Image));
                }
                else if (item.Id == "IDBLOCK1" || item.Id == "IDBLOCK2" || item.Id == "IDBLOCK3" || item.Id == "IDBLOCK4" || item.Id == "IDBLOCK5" || item.Id=="IDBLOCK6" || item.Id =="IDBLOCK7" || item.Id == "IDBLOCK8" || item.Id == "IDBLOCK9" || item.Id =="IDBLOCK10")
                {
                    // The ten block Ids differ from the default path only in passing true to
                    // ItemDetailPage.
                    if (Configurar.Versao.Reward1 && !Configurar.ErroReward)
                    {
                        Configurar.PaginaReward = 3;
                        Configurar.ObjetoPaginaReward = item;
                        await DependencyService.Get<IAdmobInterstitialAds>().Reward();
                    }
                    else
                    {
                        await DependencyService.Get<IAdmobInterstitialAds>().Display(Configurar.InterstitialAdId);
                        await Navigation.PushAsync(new ItemDetailPage(new ItemDetailViewModel(item), true));
                    }
                }
                else if (Configurar.Versao.Reward1 && !Configurar.ErroReward)
                {
                    // Every other category uses the same reward-or-interstitial choice, with false
                    // passed to the detail page.
                    Configurar.PaginaReward = 3;
                    Configurar.ObjetoPaginaReward = item;
                    await DependencyService.Get<IAdmobInterstitialAds>().Reward();
                }
                else
                {
                    await DependencyService.Get<IAdmobInterstitialAds>().Display(Configurar.InterstitialAdId);
                    await Navigation.PushAsync(new ItemDetailPage(new ItemDetailViewModel(item), false));
                    
                }
            }


		}
	}
}
