/*
 * Loads the favourites list for binding. LoadItemsCommand reads every Favorito from the repository
 * in name order, replaces Items with a new collection and notifies the view, while IsBusy blocks a
 * second load that starts before the first ends.
 */
using System;
using TvPlay001.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Collections.ObjectModel;

namespace TvPlay001.ViewModels
{
    [Preserve(AllMembers = true)]
    public class FavoritoViewModel : BaseViewModel
    {
        public ObservableCollection<Favorito> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        public FavoritoViewModel()
        {
            Title = "Favoritos";
            Items = new ObservableCollection<Favorito>();
            LoadItemsCommand = new Command(() => ExecuteLoadItemsCommand());
        }

        void ExecuteLoadItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
			{
                Items.Clear();
				using (var repositorio = new Repositorio.Favorito())
					Items = new ObservableCollection<Favorito>(repositorio.FindAll());

                // Items is a plain auto-property, so this explicit notification is what moves the
                // view off the old, cleared collection.
                OnPropertyChanged("Items");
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
