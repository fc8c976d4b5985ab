/*
 * Derives from MvxAppStart for one view model type, adding nothing.
 */
using MvvmCross.Core.ViewModels;

namespace Peltetix.Cross.Core
{
    public class PeltetixAppStart<TViewModel> : MvxAppStart<TViewModel>
        where TViewModel : IMvxViewModel
    {
    }
}
