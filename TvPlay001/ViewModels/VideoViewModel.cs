/*
 * Lists the videos of one SubCategory. The constructor uses the subcategory's Name as the title.
 * LoadItemsCommand then asks the video repository for videos by that name, not by Id, swaps the
 * result into Items and notifies the view.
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
	public class VideoViewModel : BaseViewModel
	{
		public ObservableCollection<Video> Items { get; set; }
		public Command LoadItemsCommand { get; set; }
		public SubCategory Item { get; set; }

		public VideoViewModel(SubCategory item = null)
		{
			Title = item.Name;
			Item = item;

			Items = new ObservableCollection<Video>();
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
				using(var repositorio = new Repositorio.Video())
				{
					Items = new ObservableCollection<Video>(repositorio.Find(Item.Name)); 
				}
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
