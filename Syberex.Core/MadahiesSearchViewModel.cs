/*
 * Declares a view model with no members of its own; its behavior, including purchase tracking and
 * connectivity handling, comes entirely from ViewModelBase.
 */
using Peltetix.Cross.Core;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Torrorex.Shared.Api.Helpers;
using Syberex.Common;
using Syberex.Core.ViewModels;
using Syberex.DataAccess.Api;

namespace Syberex.Core
{
    public class MadahiesSearchViewModel : ViewModelBase
    {

        public MadahiesSearchViewModel() : base()
        {

        }
    }

}
