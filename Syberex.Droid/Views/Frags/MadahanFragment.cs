/*
 * Fragment placed in MainViewModel's content frame. It shows the view model's list in a
 * MadahanList, which can switch between grid and linear layouts. A search action view pushes each
 * query change into the view model's SearchTerm, and closing the search clears it. The list's
 * current view mode is saved by name in the instance state and parsed back when the view state is
 * restored.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Plugins.Messenger;
using Syberex.Core.ViewModels;
using Syberex.Droid.Controls;
using Syberex.Droid.Enums;

namespace Syberex.Droid.Views.Frags
{
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame, false)]
    [Register("syberex.droid.views.frags.MadahanFragment")]
    public class MadahanFragment : FragmentBase<MadahanViewModel>, SearchView.IOnCloseListener
    {
        private RecyclerView _list;

        private FloatingActionButton _purchaseFab;



        public MadahanFragment()
        {
           
        }

        /// <summary>
        /// Looks the view up on every access, with no caching. The save, restore and menu code
        /// casts it to MadahanList, so the layout's recyclerView must be that type.
        /// </summary>
        public RecyclerView List => View.FindViewById<RecyclerView>(Resource.Id.recyclerView);


        public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Without this, Android does not call OnCreateOptionsMenu or OnOptionsItemSelected for
			// this fragment.
			this.HasOptionsMenu = true;
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.OnCreateView(inflater, container, savedInstanceState);

			// The binding-inflated layout is what gets returned, so its bindings attach to this
			// fragment's view model.
			var rootView = this.BindingInflate(Resource.Layout.MadahanLayout, null);

			var mvxRecyclerView = rootView.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);
			mvxRecyclerView.HasFixedSize = true;
			return rootView;
		}


        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.SearchMenu, menu);
            var item = menu.FindItem(Resource.Id.action_search);
            var searchView = MenuItemCompat.GetActionView(item).JavaCast<SearchView>();
            searchView.QueryHint = "جستجو ...";
            // When the menu is rebuilt with a search term already set, the search view is expanded
            // and refilled. It passes false so the query is not submitted.
            if (!string.IsNullOrEmpty(ViewModel?.SearchTerm))
            {
                MenuItemCompat.ExpandActionView(item);
                searchView.SetQuery(ViewModel.SearchTerm, false);
            }
            searchView.QueryTextChange += (sender, args) => { ViewModel.SearchTerm = args.NewText; };
        }

    public override void OnSaveInstanceState(Bundle outState)
    {
      base.OnSaveInstanceState(outState);

      var viewmode = ((MadahanList)List).ViewMode;

      // Stored as the enum name; for example, MadahanListModes.Grid is stored as "Grid".
      outState.PutString("ViewMode",viewmode.ToString());
    }

    public override void OnViewStateRestored(Bundle savedInstanceState)
    {
      base.OnViewStateRestored(savedInstanceState);

      // The bundle is null on first creation, so the default view mode stays.
      if(savedInstanceState == null)
      {
        return;
      }

      var viewmode = savedInstanceState.GetString("ViewMode");
      // Relies on the "ViewMode" key written in OnSaveInstanceState. Enum.Parse turns "Grid" back
      // into MadahanListModes.Grid.
      MadahanListModes vm = (MadahanListModes)Enum.Parse(typeof(MadahanListModes), viewmode);
      ((MadahanList)List).ViewMode = vm;
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				// Both mode items switch the list's layout and still pass the item to base.
				case Resource.Id.action_gridMode:
					((MadahanList)List).ViewMode = MadahanListModes.Grid;
					break;
				case Resource.Id.action_linearMode:
					((MadahanList)List).ViewMode = MadahanListModes.Linear;
					break;
				default:
					return base.OnOptionsItemSelected(item);
			}
			return base.OnOptionsItemSelected(item);
		}

		public bool OnClose()
		{
			// Clears the view model's search term. Returning false leaves the SearchView's default
			// close behaviour in place.
			ViewModel.SearchTerm = string.Empty;
			return false;
		}
	}
}
