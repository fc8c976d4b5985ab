using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Peltetix.Cross.Droid.Views.Abstractions;


namespace Syberex.Droid.Views
{
    /// <summary>
    /// Base for the app's screens; adds nothing to the Peltetix base, so all behaviour comes from it.
    /// </summary>
    public abstract class ActivityBase<TViewModel> : PeltetixAppCompatActivityBase<TViewModel> where TViewModel : class, IMvxViewModel
    {
    }    
    
    /// <summary>
    /// Caching variant for screens that host fragments; also adds nothing of its own.
    /// </summary>
    public abstract class CachingFragmentActivityBase<TviewModel> : PeltetixCachingFragmentCompatActivity<TviewModel> where TviewModel : class, IMvxViewModel
    {}

}
