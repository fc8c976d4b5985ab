/*
 * Shows the about-app screen by inflating a layout bound to AboutAppViewModel; lifecycle
 * forwarding to the view model comes from FragmentBase.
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

namespace Syberex.Droid.Views.Frags
{
    /// <summary>
    /// Gives the Android runtime a fixed Java class name for this fragment type.
    /// </summary>
    [Register("syberex.droid.views.frags.AboutAppFragment")]
    public class AboutAppFragment : FragmentBase <AboutAppViewModel>
	{
        public AboutAppFragment()
        { }
		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

            var ignored = base.OnCreateView(inflater, container, savedInstanceState);
			var view = this.BindingInflate(Resource.Layout.fragment_about_app, null);



            return view;
		}
    }
}
