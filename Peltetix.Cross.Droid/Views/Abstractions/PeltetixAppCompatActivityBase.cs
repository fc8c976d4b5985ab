/*
 * Two abstract activity bases with the same setup, which they share through
 * PeltetixActivityContent. After the base OnCreate, each shows the layout its subclass names. If
 * that layout has an ab_toolbar, the toolbar becomes the action bar and shows an up arrow.
 * Pressing up closes the view model when it implements IPeltetixCloseable. The base handling of
 * that menu item still runs afterwards.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;
using Peltetix.Cross.Core.Contracts;

namespace Peltetix.Cross.Droid.Views.Abstractions
{
    /// <summary>
    /// An activity showing its layout, with the layout's ab_toolbar (when it has one) as its action
    /// bar; up closes a view model that can be closed.
    /// </summary>
    public abstract class PeltetixAppCompatActivityBase<TViewModel> : MvxAppCompatActivity<TViewModel> where TViewModel : class, IMvxViewModel
    {
        /// <summary>
        /// Layout resource id that the subclass shows as its content.
        /// </summary>
        protected abstract int GetContentResourceId();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Content is set only after base.OnCreate has run.
            PeltetixActivityContent.Set(this, GetContentResourceId());
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Only the up button closes the view model; a view model that cannot be closed is left
            // as it is.
            if (item.ItemId == Android.Resource.Id.Home)
                (ViewModel as IPeltetixCloseable)?.Close();
            // Every item, the up button included, still goes to the base, and its result is
            // returned.
            return base.OnOptionsItemSelected(item);
        }
    }

    /// <summary>The same, for an activity hosting fragments.</summary>
    public abstract class PeltetixCachingFragmentCompatActivity<TViewModel> : MvxCachingFragmentCompatActivity<TViewModel> where TViewModel : class, IMvxViewModel
    {
        protected abstract int GetContentResourceId();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Same setup as the AppCompat base above.
            PeltetixActivityContent.Set(this, GetContentResourceId());
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Same handling of the up button as in the AppCompat base.
            if (item.ItemId == Android.Resource.Id.Home)
                (ViewModel as IPeltetixCloseable)?.Close();
            return base.OnOptionsItemSelected(item);
        }
    }

    internal static class PeltetixActivityContent
    {
        /// <summary>
        /// The layout is set before the lookup, so FindViewById searches it.
        /// </summary>
        public static void Set(MvxAppCompatActivity activity, int layoutResId)
        {
            activity.SetContentView(layoutResId);
            var toolbar = activity.FindViewById<Toolbar>(Resource.Id.ab_toolbar);
            // A layout without ab_toolbar keeps the activity's default action bar and has no up
            // arrow from here.
            if (toolbar == null)
                return;
            activity.SetSupportActionBar(toolbar);
            // SetSupportActionBar has just installed the toolbar, so SupportActionBar refers to
            // it.
            activity.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }
    }
}
