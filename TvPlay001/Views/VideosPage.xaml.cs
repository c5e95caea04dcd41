/*
 * Shows a subcategory's videos under a banner ad and reloads them each time the page appears. A
 * tap builds a PlayerPath from the video, the URL returned by Configurar.Descriptografia and any
 * matching favourite. It may then let the user choose a player or the favourite action, passes the
 * URL through WMSAuth and hands the result to the ITeste service.
 */
using System;
using System.Linq;
using TvPlay001.Classes;
using TvPlay001.Controles;
using TvPlay001.Models;
using TvPlay001.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TvPlay001.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VideosPage : ContentPage
	{
		VideoViewModel viewModel;

		public VideosPage(VideoViewModel viewModel)
		{
			InitializeComponent();

			Title = viewModel.Item.Name;
			this.adMobBanner.AdUnitId = Configurar.BannerId;

			BindingContext = this.viewModel = viewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			viewModel.LoadItemsCommand.Execute(null);
		}

		async void Handle_ItemTappedAsync(object sender, ItemTappedEventArgs e)
		{
			var item = (Video)e.Item;
			if (item == null)
				return;

			// Clearing the selection lets the same row be tapped again.
			ItemsListView.SelectedItem = null;

			try
			{
				using(var player = new PlayerPath())
				{
					player.URL = Configurar.Descriptografia(item.url);
					player.Pacote = "com.iptvplay.interno";
					player.Video = item;

					using(var repositorio = new Repositorio.Favorito())
						player.Favorito = repositorio.FindName(item.Name);


					// For the TEMP3 list the shared setting itself is switched off, so later taps
					// also skip the player choice.
					if (Configurar.Versao.Lista == "TEMP3")
						Configurar.Versao.HabilitarPlayerExterno = false;

					if (Configurar.Versao.HabilitarPlayerExterno == true)
					{
						var favoritado = player.Favorito != null;
						var resultado = new string[Configurar.ListaPlayerExterno.Count];

						var i = 0;
						foreach (var app in Configurar.ListaPlayerExterno)
						{
							// When the video is already a favourite, the add label is swapped for
							// the remove label, so the sheet offers the matching toggle.
							resultado[i] = favoritado == true ? app.Player.Replace("Adicionar item aos favoritos!", "Remover item dos favoritos!") : app.Player;
							i++;
						}

						string action = await DisplayActionSheet("Selecione seu player favorito.", "Sair", null, resultado);

						if (string.IsNullOrEmpty(action) || action.Equals("Sair"))
							return;
						player.Player = action;
						// After the swap the remove label matches no entry in ListaPlayerExterno,
						// so it maps to a fixed package instead of a lookup.
						player.Pacote = action == "Remover item dos favoritos!" ? "remove.favoritos" : Configurar.ListaPlayerExterno.FirstOrDefault(m => m.Player == action).Pacote;
					}

					player.URL = await new Classes.Atualiza().WMSAuth(player.URL);

					await DependencyService.Get<Controles.ITeste>().Init(player);
				}
			}
			catch (Exception erro)
			{
				await DisplayAlert(Configurar.Titulo, erro.Message, "OK");
			}
		}
	}
}
