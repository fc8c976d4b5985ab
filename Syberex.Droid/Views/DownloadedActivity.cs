/*
 * Portrait activity that lists downloaded items in a recycler view. A long press on an item
 * removes it through the view model's RemoveSelectedCommand. The command receives a Download whose
 * ids are both copied from the pressed item's content.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Views;
using Syberex.Common;
using Syberex.Core.ViewModels;

namespace Syberex.Droid.Views
{
	[Activity(Label = "دانلودها", ScreenOrientation = ScreenOrientation.Portrait)]
	public class DownloadedActivity : PlayerOwnerView<DownloadedViewModel> 
	{
    public DownloadedActivity()
		{
			
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// The recycler view exists only after base.OnCreate has set DownloadedLayout.
			var recyclerView = FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
			recyclerView.SetItemAnimator(new DefaultItemAnimator());
			recyclerView.HasFixedSize = true;
			// A long press removes the download; its id is its content's id.
			recyclerView.Adapter.ItemLongClick = new MvvmCross.Core.ViewModels.MvxCommand<global::Torrorex.Cross.Core.PModels.ContentWrapper<global::Torrorex.DataAccess.Models.MediaContent>>(
				item => ViewModel.RemoveSelectedCommand.Execute(new Syberex.DataAccess.Models.Download { Id = item.Content.Id, MadahiId = item.Content.Id }));
		}

		protected override int GetContentResourceId()
		{
			return Resource.Layout.DownloadedLayout;
		}



		/// <summary>
		/// Adds nothing beyond base.OnStop.
		/// </summary>
		protected override void OnStop()
		{
			base.OnStop();
		}
	}
}
