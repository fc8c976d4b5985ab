/*
 * Hosts the app's first screen on top of PlayerOwnerViewModel and runs the startup sequence when
 * it is first navigated to. OnFirstNavitationTo reports the launch and update events, awaits
 * download-manager setup and then license initialization, and finally starts the update check
 * without awaiting it. ShowMadahan and ShowMainMenu only navigate.
 */
using Peltetix.Cross.Core;
using MvvmCross.Core.ViewModels;
using System;
using Syberex.Core.Services;
using Syberex.DataAccess;
using InAppBilling.Core.Abstracts;
using MvvmCross.Platform.WeakSubscription;
using Peltetix.Cross.Core.Tasks.Contracts;
using Torrorex.Shared.Api.Services.Contracts;
using Torrorex.Shared.Enums;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using System.Threading;
using Peltetix.Plugin.VersionManager.Core.Contracts;

namespace Syberex.Core.ViewModels
{
    public class MainViewModel : PlayerOwnerViewModel
    {
        CancellationTokenSource _versioncts = new CancellationTokenSource();
        public MainViewModel(IAudioService audioService, IDownloadManager downloadManager, IPeltetixDialogService dialogService, IDataService dataService)
            : base(audioService, downloadManager, dialogService, dataService)
        {
        }

        /// <summary>
        /// Both services are resolved from the Mvx container on each access rather than stored.
        /// </summary>
        private ITorrorexReportingRestService ReportingRestService => Mvx.Resolve<ITorrorexReportingRestService>();
        private IVersionManager VersionManager => Mvx.Resolve<IVersionManager>();

        protected override bool NeedsInternetConnection => true;

        public void ShowMadahan() => ShowViewModel<MadahanViewModel>();
        public void ShowMainMenu() => this.ShowViewModel<MainMenuViewModel>();

        public async void OnFirstNavitationTo()
        {
            ReportingRestService.TryRegisterAction(UserActions.AppLaunch);
            // Only a launch that is not the first ever but is the first for this build counts as
            // an update. A fresh install has both flags true, so it reports only AppLaunch. A
            // later first run of a new build reports both AppLaunch and AppUpdate.
            if (!VersionManager.IsFirstLaunchEver && VersionManager.IsFirstLaunchForBuild)
                ReportingRestService.TryRegisterAction(UserActions.AppUpdate);
            await Mvx.Resolve<IDownloadManager>().EnsureSetup();
            await Mvx.Resolve<ILicenseManager>().EnsureInitialized();
            StartCheckVersionFlow();
        }

        /// <summary>
        /// Any exception from the update flow is caught and traced in full, so a failed check does
        /// not propagate out of this async void method.
        /// </summary>
        public async void StartCheckVersionFlow()
        {
            try
            {
                await Mvx.Resolve<IVersionManager>().StartCheckForUpdatesFlowAsync();
            }
            catch (Exception ex)
            {
                Mvx.TaggedTrace("Peltetix", "an exception caused the check verion process to be failed - e:{0}", ex.ToLongString());
            }
        }
    }
}
