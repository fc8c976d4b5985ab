/*
 * Shows the creators screen: the base view creation runs first, then the people layout is inflated
 * with MvvmCross bindings to CreatorsViewModel and returned as the fragment's view.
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
    public class CreatorsFragment : FragmentBase<CreatorsViewModel>
	{
        public CreatorsFragment()
        { }
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The base result is discarded; only the bound layout inflated below becomes the view.
			var ignored = base.OnCreateView(inflater, container, savedInstanceState);
			var view = this.BindingInflate(Resource.Layout.fragment_people, null);

            return view;
		}
    }
}
