/*
 * Shared base for AppCompat MvvmCross activities. Each subclass supplies its layout through
 * GetContentResourceId. OnCreate sets that layout, then wires up an optional toolbar as the action
 * bar and an optional navigation drawer toggle. Later lifecycle callbacks keep the toggle in sync,
 * but only if it was created. Permission results are also forwarded to Plugin.Permissions.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using System;
using Android.Content.Res;
using Android.Views;
using Plugin.Permissions;
using MvvmCross.Core.ViewModels;
using Peltetix.Cross.Core.Contracts;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace Syberex.Droid.Views
{
	/// <summary>
	/// Each view lookup below is lazy and cached once found. It only succeeds after SetContentView
	/// in OnCreate.
	/// </summary>
	public abstract class CompatActivityBase<TViewModel> : MvxAppCompatActivity<TViewModel> where TViewModel : class, IMvxViewModel
	{
		private Toolbar _toolbar;
		public Toolbar Toolbar => _toolbar ?? (_toolbar = FindViewById<Toolbar>(Resource.Id.toolbar));

		private DrawerLayout _drawerLayout;
		public DrawerLayout DrawerLayout => _drawerLayout ?? (_drawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer));

		private NavigationView _drawerView;
		public NavigationView DrawerView => _drawerView ?? (_drawerView = FindViewById<NavigationView>(Resource.Id.drawerView));

		private MvxActionBarDrawerToggle _drawerToggle;

		protected abstract int GetContentResourceId();

		protected override void OnCreate(Bundle bundle)
		{
			// On Lollipop and later, the window is set to draw its own system bar backgrounds
			// instead of a translucent status bar. These flags are set before base.OnCreate and
			// the content view.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
				Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
			}

			base.OnCreate(bundle);

			SetContentView(GetContentResourceId());

			// A layout without a toolbar view keeps the default action bar and gets no up button.
			if (Toolbar != null)
			{
				SetSupportActionBar(Toolbar);
				SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			}

			// The drawer toggle is built only when the layout has both a drawer and a toolbar.
			// Otherwise _drawerToggle stays null, and the later callbacks return early.
			if (DrawerLayout != null && Toolbar != null)
			{
				_drawerToggle = new MvxActionBarDrawerToggle(this,
					DrawerLayout,
					Toolbar,
					Resource.String.open_drawer_resource,
					Resource.String.close_drawer_resource);

				// The backing field is used directly here. The DrawerLayout getter in the check
				// above has already filled it.
				_drawerLayout.SetDrawerListener(_drawerToggle);
			}
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// The up/home button closes the view model if it supports closing. The item is still
			// passed to base afterwards.
			if (item.ItemId == Android.Resource.Id.Home)
			{
				(ViewModel as IPeltetixCloseable)?.Close();
			}


			return base.OnOptionsItemSelected(item);
		}

    protected override void OnPostCreate(Bundle savedInstanceState)
    {
      base.OnPostCreate(savedInstanceState);

      if (_drawerToggle == null)
      {
        return;
      }

      // Syncing after restore makes the toggle icon match the drawer's restored open or closed
      // state.
      _drawerToggle.SyncState();
    }

    public override void OnConfigurationChanged(Configuration newConfig)
    {
      base.OnConfigurationChanged(newConfig);

      if (_drawerToggle == null)
      {
        return;
      }

      _drawerToggle.OnConfigurationChanged(newConfig);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
    {
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
      // Forwarding lets Plugin.Permissions complete its pending permission requests.
      PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }


  }
}
