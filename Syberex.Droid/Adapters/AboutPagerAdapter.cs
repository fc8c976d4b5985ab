/*
 * Supplies a two-page pager where position 0 shows the creators fragment and position 1 the
 * about-app fragment. GetItem builds each fragment by its Java class name against the current top
 * activity. It then loads the matching view model through the MvvmCross loader and assigns it, so
 * the fragment starts already bound. GetPageTitleFormatted gives the tab titles for the same two
 * positions, so Count must stay in step with both switches.
 */
using Android.Support.V4.App;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using System;
using Syberex.Core.ViewModels;
using Syberex.Droid.Views.Frags;
using Fragment = Android.Support.V4.App.Fragment;

namespace Syberex.Droid.Adapters
{
    public class AboutPagerAdapter : FragmentPagerAdapter
    {
        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing Java instance of this adapter.
        /// </summary>
        public AboutPagerAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public AboutPagerAdapter(FragmentManager fm) : base(fm)
        { }

        /// <summary>
        /// Fixed at 2, because GetItem throws for any position outside 0 and 1.
        /// </summary>
        public override int Count => 2;

        public override Fragment GetItem(int position)
        {
            Fragment fragment;
            switch (position)
            {
                case 0:
                    // The fragment is cast to MvxFragment just below, so the class named here must
                    // derive from it.
                    fragment = Fragment.Instantiate(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity, Java.Lang.Class.FromType(typeof(CreatorsFragment)).Name);
                    ((MvxFragment)fragment).ViewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(CreatorsViewModel), null, null, null), null);
                    break;
                case 1:
                    fragment = Fragment.Instantiate(Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity,
                        Java.Lang.Class.FromType(typeof(AboutAppFragment)).Name);
                    ((MvxFragment)fragment).ViewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(AboutAppViewModel), null, null, null), null);
                    break;
                default:
                    throw new ArgumentException("position");
            }

            return fragment;
        }

        /// <summary>
        /// Lower-cases the namespace and keeps the type name, e.g.
        /// Syberex.Droid.Views.Frags.CreatorsFragment becomes
        /// "syberex.droid.views.frags.CreatorsFragment".
        /// </summary>
        public virtual string FragmentJavaName(Type fragmentType)
        {
            var packageName = fragmentType.Namespace ?? string.Empty;

            if (packageName.Length > 0)
            {
                packageName = packageName.ToLowerInvariant() + ".";
            }

            return packageName + fragmentType.Name;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // An empty title is returned for any position other than 0 and 1.
            var fragmentName = new Java.Lang.String();
            switch (position)
            {
                case 0:
                    fragmentName = new Java.Lang.String("پدید آورنده");
                    break;
                // Case 1 returns at once, while case 0 falls through to the shared return; both
                // yield a fixed title string.
                case 1:
                    return new Java.Lang.String("درباره");
            }
            return fragmentName;
        }
    }
}
