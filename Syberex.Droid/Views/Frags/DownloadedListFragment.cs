/*
 * Shows the downloaded list by inflating the feed layout with bindings to DownloadedListViewModel,
 * then giving its recycler view a default item animator so that added, removed or changed rows are
 * animated.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V4;
using Syberex.Core.ViewModels;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Binding.Droid.BindingContext;
using Android.Support.V7.Widget;
using Syberex.Droid.Adapters;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Syberex.Droid.Views.Frags
{
    [Register("syberex.droid.views.frags.DownloadedListFragment")]
    public class DownloadedListFragment : FragmentBase <DownloadedListViewModel>
	{
        public DownloadedListFragment()
        { }
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var ignored = base.OnCreateView(inflater, container, savedInstanceState);
			// A null root means the layout is not attached here; the returned view is handed back
			// to the fragment host, which attaches it.
			var view = this.BindingInflate(Resource.Layout.feed_layout, null);

            var mRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.rv_feed);
            mRecyclerView.SetItemAnimator(new DefaultItemAnimator());
          
            return view;
		}
    }
}
