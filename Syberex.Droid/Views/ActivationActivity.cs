/*
 * Hosts the activation screen for ActivationViewModel, with user name and password fields wrapped
 * in TextInputLayouts. On API levels up to Lollipop it recolors the activate button and tints both
 * input backgrounds in code. On a fresh start it plays a slide-in transition and notifies the view
 * model of the first navigation. Pausing plays the matching slide-out transition.
 */
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Widget;
using Syberex.Core.ViewModels;

namespace Syberex.Droid.Views
{
    [Activity(Label = "فعال سازی", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivationActivity : ActivityBase<ActivationViewModel>
    {
        private TextInputLayout _userNameTextInputLayout;
        private TextInputLayout _passTextInputLayout;

        public TextInputLayout UserNameTextInputLayout
        {
            // The ?? caches the view after the first lookup; a null result is not cached, so the
            // lookup is repeated on the next access.
            get { return _userNameTextInputLayout ?? (_userNameTextInputLayout = FindViewById<TextInputLayout>(Resource.Id.userNameTextInputLayout)); }
        }
        public TextInputLayout PassTextInputLayout
        {
            get { return _passTextInputLayout ?? (_passTextInputLayout = FindViewById<TextInputLayout>(Resource.Id.passTextInputLayout)); }
            // Assigning null here clears the cache, so the next get searches the layout again.
            set { _passTextInputLayout = value; }
        }
       

        protected override int GetContentResourceId()
        {
            return Resource.Layout.activity_activation;
        }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (Build.VERSION.SdkInt <= BuildVersionCodes.Lollipop)
            {
                FindViewById<Button>(Resource.Id.btnActivate).Background = new ColorDrawable(Color.ParseColor("#d6d8d8"));
                FindViewById<TextView>(Resource.Id.etUserName).Background.SetColorFilter(Color.ParseColor("#9aedf5"), PorterDuff.Mode.SrcIn);
                FindViewById<TextView>(Resource.Id.etPass).Background.SetColorFilter(Color.ParseColor("#9aedf5"), PorterDuff.Mode.SrcIn);
            }
            // A non-null bundle means the activity is being recreated from saved state, so the
            // entry animation and first-navigation call run only on the first creation.
            if (bundle == null)
            {
                OverridePendingTransition(Resource.Animation.slide_in_bottom, Resource.Animation.slide_in_top);
                ViewModel.OnFirstNavigationTo();
            }
        }
        protected override void OnResume()
        {
            base.OnResume();
        }
        protected override void OnPause()
        {
            base.OnPause();
            OverridePendingTransition(Resource.Animation.slide_in_top, Resource.Animation.slide_out_bottom);
        }
       
    }
}
