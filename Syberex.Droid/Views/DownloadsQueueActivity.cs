/*
 * Activity showing the download queue in a recycler view. It notifies its view model through
 * OnNavigationTo in OnStart and OnNavigationFrom in OnStop.
 */
using Android.App;
using Android.OS;
using MvvmCross.Droid.Views;
using Syberex.Core.ViewModels;
using Android.Support.V7.Widget;

namespace Syberex.Droid.Views
{
    /// <summary>
    /// With NoHistory the activity is dropped from the back stack once the user leaves it.
    /// </summary>
    [Activity(Label = "صف دانلود", NoHistory = true)]
    public class DownloadsQueueActivity : ActivityBase<DownloadsQueueViewModel>
    {
        protected override int GetContentResourceId()
        {
            return Resource.Layout.DownloadsQueueLayout;
        }


        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);
            recyclerView.HasFixedSize = true;
            recyclerView.SetItemAnimator(new DefaultItemAnimator());
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Runs on every start, including returning from the background, and is paired with
            // OnNavigationFrom in OnStop.
            ViewModel.OnNavigationTo();
        }

        protected override void OnStop()
        {
            base.OnStop();
            ViewModel.OnNavigationFrom();
        }

    }
}
