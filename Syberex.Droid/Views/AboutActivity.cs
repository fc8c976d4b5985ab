/*
 * Shows the about screen as a tabbed pager whose pages come from AboutPagerAdapter. It opens on
 * the second tab and puts the view model's version comment in the action bar title. That title is
 * set both in OnCreate and again whenever the view model is set.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Syberex.Core.ViewModels;
using Syberex.Droid.Adapters;

namespace Syberex.Droid.Views
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class AboutActivity : ActivityBase<AboutViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            viewPager.Adapter = new AboutPagerAdapter(SupportFragmentManager);

            var tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            tabLayout.SetupWithViewPager(viewPager);

            // Index 1 is the second tab; passing false jumps there without the scroll animation.
            viewPager.SetCurrentItem(1, false);

            SupportActionBar.Title = ViewModel.VersionComment;
        }
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // The null check lets this run safely when no support action bar exists yet; OnCreate
            // sets the title again once it does.
            if (SupportActionBar != null)
            {
                SupportActionBar.Title = ViewModel.VersionComment;
            }
        }
        protected override int GetContentResourceId()
        {
            return Resource.Layout.activity_about;
        }
    }
}
