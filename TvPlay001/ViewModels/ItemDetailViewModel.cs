/*
 * Lists the SubCategory entries of one Category. The constructor takes the category and uses its
 * Name as the title, so a Category must be passed. LoadItemsCommand then fetches the subcategories
 * for that category's Id and swaps them into Items.
 */
using System;
using TvPlay001.Models;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Collections.ObjectModel;

namespace TvPlay001.ViewModels
{
    [Preserve(AllMembers = true)]
    public class ItemDetailViewModel : BaseViewModel
    {
        public ObservableCollection<SubCategory> Items { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Category Item { get; set; }

        public ItemDetailViewModel(Category item = null)
        {
            Title = item.Name;
            Item = item;

            Items = new ObservableCollection<SubCategory>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }

        async Task ExecuteLoadItemsCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Items.Clear();
				using (var repositorio = new Repositorio.SubCategoria())
					Items = new ObservableCollection<SubCategory>(repositorio.FindAll(Item.Id));
				
				// Items is replaced rather than filled, so this notification rebinds the list; if
				// an exception is thrown, it is discarded and the cleared list stays as it is.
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
