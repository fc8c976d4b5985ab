/*
 * Base for the app's fragments that relays lifecycle events to the view model when it implements
 * IPeltetixNavigationAware: start becomes OnNavigationTo, pause becomes OnPause and stop becomes
 * OnNavigationFrom, each after the base handler.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V4;
using Peltetix.Cross.Core;
using MvvmCross.Platform;

namespace Syberex.Droid.Views.Frags
{
	public abstract class FragmentBase<TViewModel> : MvxFragment<TViewModel> where TViewModel : class, MvvmCross.Core.ViewModels.IMvxViewModel
    {
        protected FragmentBase() { }

        /// <summary>
        /// Null when the view model lacks the interface, so the calls below are skipped instead of
        /// failing.
        /// </summary>
        private IPeltetixNavigationAware NavigationAwareViewModel => this.ViewModel as IPeltetixNavigationAware;

        public override void OnStart()
        {
            base.OnStart();
            NavigationAwareViewModel?.OnNavigationTo();
        }

        public override void OnPause()
        {
            base.OnPause();
            NavigationAwareViewModel?.OnPause();
        }

        public override void OnStop()
        {
            base.OnStop();
            NavigationAwareViewModel?.OnNavigationFrom();
        }
    }
}
