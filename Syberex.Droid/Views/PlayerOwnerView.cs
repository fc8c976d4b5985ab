using Android.OS;
using Syberex.Core.ViewModels;

namespace Syberex.Droid.Views
{
    /// <summary>
    /// A screen with the audio player: its view model hears when the screen comes into view,
    /// pauses and leaves, so the player follows the current track only while it is shown.
    /// </summary>
    public abstract class PlayerOwnerView<TViewModel> : CompatActivityBase<TViewModel> where TViewModel : PlayerOwnerViewModel
    {
        protected override void OnResume()
        {
            base.OnResume();
            ViewModel.OnNavigationTo();
        }

        protected override void OnPause()
        {
            ViewModel.OnPause();
            base.OnPause();
        }

        protected override void OnStop()
        {
            ViewModel.OnNavigationFrom();
            base.OnStop();
        }
    }

    /// <summary>A screen whose side menu can be closed by what it holds.</summary>
    public interface INavMenuOwner
    {
        void CloseMenu();
    }
}
