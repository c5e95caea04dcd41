/*
 * Drives the main list and the search. LoadItemsCommand rebuilds Items from fixed entries followed
 * by the stored categories in name order. LoadPesquisaCommand replaces Pesquisa with the
 * subcategories matching FiltroVideo. Both share the IsBusy flag, so either one called while the
 * other runs returns at once and does nothing. Loading also refreshes the shared
 * Configurar.Compartilhamento from the database.
 */
using System;
using TvPlay001.Models;
using TvPlay001.Repositorio;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Collections.ObjectModel;
using TvPlay001.Classes;
using LiteDB;

namespace TvPlay001.ViewModels
{
    [Preserve(AllMembers = true)]
    public class ItemsViewModel : BaseViewModel
    {
        public string FiltroVideo { get; set; }
        public ObservableCollection<Category> Items { get; set; }
        public ObservableCollection<SubCategory> Pesquisa { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command LoadPesquisaCommand { get; set; }


        public ItemsViewModel()
        {
            Title = Configurar.Titulo;
            Items = new ObservableCollection<Category>();
            Pesquisa = new ObservableCollection<SubCategory>();
            LoadItemsCommand = new Command(() => ExecuteLoadItemsCommand());
            LoadPesquisaCommand = new Command(() => ExecuteLoadPesquisaCommand());
            FiltroVideo = "";
        }

		void ExecuteLoadItemsCommand()
		{
			if (IsBusy)
				return;

			IsBusy = true;

			try
			{
				Items.Clear();
                
                using (var repositorio = new Repositorio.Compartilhamento())
                    Configurar.Compartilhamento = repositorio.FindOne();

				// The share entry appears only in the full version, while the stored counter is
				// below 5 and the list name is set and is not TEMP3; for example, a Quantidade of
				// 4 shows it and 5 hides it.
				if (Configurar.VersaoCompleta && Configurar.Compartilhamento.Quantidade < 5 && Configurar.Versao.Lista != null && Configurar.Versao.Lista != "TEMP3")
				{
					Items.Add(new Category()
					{
						Id = "IDWHATSAPP",
						Name = "Compartilhe o App com seus amigos!",
						Tab = "tv"
                    });
				}

				// The favourites entry comes next, so it always sits above every stored category.
				Items.Add(new Category()
				{
					Id = "IDFavoritos",
					Name = "FAVORITOS",
					Tab = "filme"
                });

				using (var repositorio = new Repositorio.Categoria())
				{
					foreach (var category in repositorio.FindAll())
						Items.Add(category);
				}
				OnPropertyChanged("Items");
			}
			catch (Exception)
			{ }
			finally
			{
				IsBusy = false;
			}
		}

		public void ExecuteLoadPesquisaCommand()
		{
			if (IsBusy)
				return;

			IsBusy = true;
			try
			{
				Pesquisa.Clear();
				using (var repositorio = new Repositorio.SubCategoria())
					Pesquisa = new ObservableCollection<SubCategory>(repositorio.Find(FiltroVideo.ToUpper()));
				OnPropertyChanged("Pesquisa");
			}
			catch (Exception ex)
			{ }
			finally
			{
				IsBusy = false;
			}
		}
    }
}
