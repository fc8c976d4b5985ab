/*
 * Adds the Android pieces to the shared version manager: it reads the installed app's version
 * name, version code and package name from the package manager. It also starts update downloads. A
 * download with the same URL is cancelled before the new file is queued, and status changes on the
 * file become notifications shown by the subclass.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Peltetix.Plugin.DownloadManager.Core.Abstractions;
using Peltetix.Plugin.DownloadManager.Core.Enums;
using Peltetix.Plugin.VersionManager.Core;
using DownloadStatus = Peltetix.Plugin.DownloadManager.Core.Enums.DownloadStatus;

namespace Peltetix.Plugin.VersionManager.Droid
{
    public abstract class DroidVersionManagerBase : VersionManagerBase
    {
        /// <summary>
        /// Evaluated on every access, so each version lookup queries the package manager again with
        /// no extra flags.
        /// </summary>
        private PackageInfo _packageInfo => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, (PackageInfoFlags) 0);

        public DroidVersionManagerBase(
            string baseUrl,
            int appId,
            IDownloadManager downloadManager)
            : base(baseUrl, appId, downloadManager)
        {
        }

        /// <summary>
        /// Being async void, callers cannot await this, and exceptions after the first await do not
        /// reach the caller.
        /// </summary>
        protected override async void DoStartDownload(IDownloadFile downloadFile)
        {
            await DownloadManager.InitialingTask;
            // Matching by download URL cancels any queued copy of the same file, so only the new
            // request remains.
            var previousFile = DownloadManager.Queue.FirstOrDefault(x => x.DownloadUrl == downloadFile.DownloadUrl);
            if (previousFile != null)
            {
                DownloadManager.Cancel(previousFile);
            }

            // Subscribed before Start so status changes raised while starting are seen.
            downloadFile.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(downloadFile.Status))
                {
                    switch (downloadFile.Status)
                    {
                        case DownloadStatus.Started:
                        case DownloadStatus.Enqueue:
                            ShowNotification($"نسخه جدید {GetAppName()} در حال دانلود می باشد ...", false);
                            break;
                        case DownloadStatus.Downloaded:
                            break;
                        case DownloadStatus.Error:
                            ShowNotification("خطا هنگام دانلود نسخه جدید برنامه", true);
                            break;
                        default:
                            // Any status other than the four handled ones throws inside the event
                            // handler.
                            throw new NotImplementedException();
                    }
                }
            };
            var fileId = DownloadManager.Start(downloadFile, false);
            // A returned id of 1 is treated as an already-downloaded file and raises an exception.
            if (fileId == 1)
            {
                throw new InvalidOperationException("file  is alrready downloaded but hasn't handled");
            }
        }

        public override string GetCurrentVersionName()
        {
            return _packageInfo.VersionName;
        }

        protected override int GetCurrentVersionCode()
        {
            return _packageInfo.VersionCode;
        }

        protected override string GetPackageName()
        {
            return Application.Context.PackageName;
        }

        protected abstract void ShowNotification(string message, bool errorStyle);
    }
}
