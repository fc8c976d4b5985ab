/*
 * Implements IVersionManager in two halves. The launch-tracking members delegate to the static
 * CrossVersionTracking.Current instance, so every manager shares its state. The update half posts
 * the app id and version code through a Refit client built once in the constructor. It then
 * reconciles any queued download for the advertised URL, confirms with the user through the dialog
 * service, checks permission and starts the download. Subclasses supply the platform pieces:
 * permission, installing, file checks, directories, version code, package name and app name.
 */
namespace Peltetix.Plugin.VersionManager.Core
{
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Linq;

    using global::Plugin.VersionTracking.Abstractions;
    using DownloadManager.Core.Enums;
    using DownloadManager.Core;
    using DownloadManager.Core.Abstractions;
    using Plugins.Dialogs.Core.Contracts;
    using Plugins.Dialogs.Core.Enums;
    using global::Plugin.VersionTracking;
    using MvvmCross.Platform;
    using Api.Contracts;
    using System;
    using Api.Models;
    using Helpers;
    using VersionManager.Core.Models;

    public abstract class VersionManagerBase : Contracts.IVersionManager
    {
        /// <summary>
        /// Server-side application identifier, sent with every version check and fixed at
        /// construction.
        /// </summary>
        private readonly int _appId;

        /// <summary>
        /// Protected so subclasses work with the same manager whose queue the update flow searches
        /// and cancels.
        /// </summary>
        protected readonly IDownloadManager DownloadManager;

        /// <summary>
        /// Resolved from the MvvmCross container on every access and never cached, so the dialog
        /// service must be registered before any dialog is shown.
        /// </summary>
        private IPeltetixDialogService DialogService => Mvx.Resolve<IPeltetixDialogService>();

        public bool IsFirstLaunchEver
        {
            get
            {
                return VersionTracker.IsFirstLaunchEver;
            }
        }

        public bool IsFirstLaunchForVersion
        {
            get
            {
                return VersionTracker.IsFirstLaunchForVersion;
            }
        }

        public bool IsFirstLaunchForBuild
        {
            get
            {
                return VersionTracker.IsFirstLaunchForBuild;
            }
        }

        public string CurrentVersionName
        {
            get
            {
                return VersionTracker.CurrentVersion;
            }
        }

        public string CurrentBuild
        {
            get
            {
                return VersionTracker.CurrentBuild;
            }
        }

        public string PreviousVersion
        {
            get
            {
                return VersionTracker.PreviousVersion;
            }
        }

        public string PreviousBuild
        {
            get
            {
                return VersionTracker.PreviousBuild;
            }
        }

        public string FirstInstalledVersion
        {
            get
            {
                return VersionTracker.FirstInstalledVersion;
            }
        }

        public string FirstInstalledBuild
        {
            get
            {
                return VersionTracker.FirstInstalledBuild;
            }
        }

        public List<string> VersionHistory
        {
            get
            {
                return VersionTracker.VersionHistory;
            }
        }

        public List<string> BuildHistory
        {
            get
            {
                return VersionTracker.BuildHistory;
            }
        }

        /// <summary>
        /// Computed by the platform subclass on each read; unlike the properties above it does not
        /// go through the version tracker.
        /// </summary>
        public int CurrentVersionCode => this.GetCurrentVersionCode();

        /// <summary>
        /// Refit proxy created in the constructor; every server call goes through it.
        /// </summary>
        private IVersionManagerApi _restService;

        /// <summary>
        /// All tracking properties and methods read through this, so all instances share the
        /// plugin's single current tracker.
        /// </summary>
        private IVersionTracking VersionTracker { get { return CrossVersionTracking.Current; } }

        /// <summary>
        /// baseUrl must be an absolute URI or the Uri constructor throws; the client uses the
        /// native message handler and Newtonsoft JSON serialization for bodies.
        /// </summary>
        public VersionManagerBase(string baseUrl, int appId, IDownloadManager downloadManager)
        {
            _appId = appId;

            this.DownloadManager = downloadManager;

            _restService = Refit.RestService.For<IVersionManagerApi>(new System.Net.Http.HttpClient(new ModernHttpClient.NativeMessageHandler())
            {
                BaseAddress = new Uri(baseUrl)
            }, new Refit.RefitSettings(new Refit.NewtonsoftJsonContentSerializer()));
        }

        /// <summary>
        /// Platform hooks; a false result from the permission check ends the update flow before any
        /// download starts.
        /// </summary>
        protected abstract Task<bool> CheckAndRequestPermissionIfNeeded();

        /// <summary>
        /// Receives either a freshly built path or a finished download's DestinationUrl.
        /// </summary>
        protected abstract void InstallAppUpdate(string filePath);

        protected abstract bool CheckIfFileExists(string filePath);

        protected abstract string GetAppName();

        protected abstract string GetDownloadDirectory();

        protected abstract void DoStartDownload(IDownloadFile downloadFile);

        public abstract string GetCurrentVersionName();

        protected abstract int GetCurrentVersionCode();

        protected abstract string GetPackageName();

        /// <summary>
        /// Sends the subclass's integer version code, not the tracker's version string; HTTP errors
        /// from the awaited Refit call propagate to the caller, and a null response would throw
        /// when its fields are read.
        /// </summary>
        public async Task<VersionInfo> CheckVersion()
        {
            CheckVersionResponse response = await _restService.CheckVersion(new CheckVersionRequest(this._appId, this.GetCurrentVersionCode()));

            var versionInfo = new VersionInfo()
            {
                IsUpdated = response.IsUpdated,
                CurrentVersionName = this.GetCurrentVersionName(),
                NewestVersionName = response.VersionName,
                NewestVersionCode = response.VersionCode,
                DownloadUrl = response.DownloadUrl,
                FileSize = response.FileSize,
                NewFeatures = response.NewFeatures
            };

            return versionInfo;
        }

        /// <summary>
        /// Installs straight from disk when the target file already exists; otherwise it hands the
        /// file to the subclass's DoStartDownload. CreateDownloadFile runs before the existence
        /// check in both cases.
        /// </summary>
        public void DownloadAndInstall(VersionInfo versionInfo)
        {
            if (versionInfo == null)
                throw new ArgumentNullException(nameof(versionInfo));

            // Example: directory /sdcard/Download, package app.pkg and NewestVersionCode 42 give
            // /sdcard/Download/app.pkg_V42.apk.
            var path = $"{GetDownloadDirectory()}/{GenerateDownloadFileName(versionInfo)}";

            // The title embeds the app name; the file name passed here is the same as the last
            // segment of path.
            var downloadRequest = new DownloadRequest($"دانلود نسخه جدید برنامه {GetAppName()}", string.Empty, versionInfo.DownloadUrl, new Dictionary<string, string>(), GenerateDownloadFileName(versionInfo));
            var downloadFile = this.DownloadManager.CreateDownloadFile(downloadRequest, path);

            // check if file already exists
            if (CheckIfFileExists(path))
            {
                this.InstallAppUpdate(path);
                return;
            }

            DoStartDownload(downloadFile);
        }

        /// <summary>
        /// Fetches version info, waits for the download manager's initialization, looks for a
        /// queued download with the same URL, then branches on IsUpdated.
        /// </summary>
        public async Task StartCheckForUpdatesFlowAsync()
        {
            MvvmCross.Platform.Mvx.TaggedTrace("Peltetix", "starting to check for new version ...");

            var versionInfo = await this.CheckVersion();

            MvvmCross.Platform.Mvx.TaggedTrace("Peltetix", "versionInfo fetched : versionCode={0}, IsUpdated={1}", versionInfo.NewestVersionCode, versionInfo.IsUpdated);

            // The queue is searched only after this initialization task completes, so the lookup
            // sees the initialized queue.
            await this.DownloadManager.InitialingTask;

            // A null or empty DownloadUrl skips the lookup; otherwise the first queued file whose
            // URL is an exact, case-sensitive match is reused.
            IDownloadFile download = !string.IsNullOrEmpty(versionInfo.DownloadUrl) ? this.DownloadManager.Queue.FirstOrDefault(x => x.DownloadUrl.Equals(versionInfo.DownloadUrl)) : null;

            // When IsUpdated is true, the only action is cancelling a matching queued download; no
            // dialog is shown.
            if (versionInfo.IsUpdated)
            {
                if (download != null)
                    this.DownloadManager.Cancel(download);
            }
            else
            {
                // A queued or running download reattaches the progress dialog, and a finished one
                // still on disk is installed; either way download stays non-null and no new
                // download is offered. Any other state is cancelled and cleared so the block below
                // runs.
                if (download != null)
                {
                    // pending or running
                    if (download.Status == DownloadStatus.Enqueue || download.Status == DownloadStatus.Started)
                        await this.ShowAndHandleDownloadProgress(download);
                    else if (download.Status == DownloadStatus.Downloaded && download.Exists())
                        this.InstallAppUpdate(download.DestinationUrl);
                    else
                    {
                        this.DownloadManager.Cancel(download);
                        download = null;
                    }
                }

                // Reached when no match was found, or the stale match was just discarded.
                if (download == null)
                {
                    var downloadRequest = new DownloadRequest($"دانلود نسخه جدید {this.GetAppName()}", string.Empty, versionInfo.DownloadUrl, new Dictionary<string, string>(), "token");
                    // Uses the same directory and file-name scheme as DownloadAndInstall.
                    var downloadFile = this.DownloadManager.CreateDownloadFile(downloadRequest, $"{this.GetDownloadDirectory()}/{this.GenerateDownloadFileName(versionInfo)}");

                    // The file object already exists here, but it is started only after the user
                    // confirms and permission is granted.
                    var response = await this.DialogService.ShowConfirmDialog("به روز رسانی برنامه", NotificationHelper.GetNewUpdateMessage(versionInfo.CurrentVersionName, versionInfo.NewestVersionName), new Plugins.Dialogs.Core.Configs.ConfirmConfig
                    {
                        PositiveText = "دانلود و نصب",
                        NegativeText = "انصراف"
                    });

                    // cancelled
                    if (response.SelectedAction != DialogActions.Positive) return;

                    // On false, an error snackbar is shown and the flow returns, leaving the
                    // created file unstarted.
                    var meetsRequirement = await this.CheckAndRequestPermissionIfNeeded();

                    if (!meetsRequirement)
                    {
                        this.DialogService.ShowSnackBar("عدم امکان دانلود نسخه جدید برنامه به دلیل نبود مجوز دسترسی به حافظه.", ToastLenght.Long, Plugins.Dialogs.Core.Enums.PeltetixDialogStyles.Error);
                        return;
                    }

                    // Starts through the download manager directly, not DoStartDownload, then
                    // waits on the progress dialog until it closes.
                    this.DownloadManager.Start(downloadFile, true);
                    await this.ShowAndHandleDownloadProgress(downloadFile);
                }
            }
        }

        /// <summary>
        /// Combines package name and newest version code, so app.pkg with code 42 gives
        /// app.pkg_V42.apk. A given version always yields the same name, which is what lets
        /// DownloadAndInstall find an earlier file.
        /// </summary>
        private string GenerateDownloadFileName(VersionInfo versionInfo)
        {
            return $"{GetPackageName()}_V{versionInfo.NewestVersionCode}.apk";
        }

        /// <summary>
        /// Binds the dialog to the file's Progress; choosing the negative action cancels the
        /// download, and any other choice closes the dialog with the download untouched.
        /// </summary>
        private async Task ShowAndHandleDownloadProgress(IDownloadFile downloadFile)
        {
            var response = await this.DialogService.ShowProgressDialog(
                    new Plugins.Dialogs.Core.Configs.ProgressConfig()
                    {

                        Titile = "در حال دانلود نسخه جدید برنامه",
                        Message = String.Empty,
                        PositiveText = "تایید",
                        NegativeText = "لغو دانلود"
                    },
                    downloadFile.Progress);

            if (response.SelectedAction == DialogActions.Negative)
                this.DownloadManager.Cancel(downloadFile);
        }

        #region VersionTracking Usage

        /// <summary>
        /// Forwards to the shared tracker; this and the members below add no logic of their own.
        /// </summary>
        public void Track()
        {
            VersionTracker.Track();
        }

        public bool FirstLaunchForVersion(string version)
        {
            return VersionTracker.FirstLaunchForVersion(version);
        }

        public bool FirstLaunchForBuild(string build)
        {
            return VersionTracker.FirstLaunchForBuild(build);
        }

        public void OnFirstLaunchOfVersion(string version, Action block)
        {
            VersionTracker.OnFirstLaunchOfVersion(version, block);
        }

        public void OnFirstLaunchOfBuild(string build, Action block)
        {
            VersionTracker.OnFirstLaunchOfBuild(build, block);
        }
        #endregion
    }
}
