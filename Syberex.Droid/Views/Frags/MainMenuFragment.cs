/*
 * Hosts the navigation menu as a recycler list bound to MainMenuViewModel and closes the menu
 * whenever the view model raises ItemSelected. The handler is attached in OnResume and detached in
 * OnPause, so only a resumed fragment reacts and repeated resumes never stack handlers. Closing is
 * left to the host activity, which must implement INavMenuOwner.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Syberex.Core.ViewModels;
using Syberex.Droid.Adapters;
using MvvmCross.Platform;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace Syberex.Droid.Views.Frags
{
    /// <summary>
    /// Places this fragment in the flContent container of the MainViewModel view and marks it
    /// cacheable.
    /// </summary>
    [MvxFragment(typeof(MainViewModel), Resource.Id.flContent, false, IsCacheableFragment = true)]
    [Register("syberex.droid.views.frags.MainMenuFragment")]
    public class MainMenuFragment : FragmentBase<MainMenuViewModel>
    {
        public MainMenuFragment()
        { }

       
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

           
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            var ignored = base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.fragment_menu, null);

            var mRecyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.recyclerView);

            // The adapter gets this fragment's binding context, so its rows bind against the same
            // view model.
            mRecyclerView.Adapter = new TorrorexMenuAdapter(BindingContext as IMvxAndroidBindingContext);


            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel.ItemSelected += ViewModel_ItemSelected;
        }

        public override void OnPause()
        {
            base.OnPause();
            ViewModel.ItemSelected -= ViewModel_ItemSelected;
        }

        public override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // Runs once the view model is attached, so ViewModel is non-null here.
            ViewModel.SetClosingAnimTimee(260);
        }

        private void ViewModel_ItemSelected(object sender, EventArgs e)
        {
            var owner = this.Activity as INavMenuOwner;
            // A host activity without INavMenuOwner is treated as a setup error, so this throws
            // rather than leaving the menu open.
            if (owner == null)
                throw new InvalidOperationException($"Owner of menu must implement {nameof(INavMenuOwner)}");

            owner.CloseMenu();
        }
    }
}
