/*
 * Supplies the Android side of app update handling for the Peltetix version manager base: where
 * downloads go, whether a file exists, how progress is shown and how a downloaded package is
 * installed. The base class calls these overrides. The app name and download folder come from the
 * IPeltetixAppGlobals registered during setup, and storage permission is checked and requested
 * here on the base's behalf.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Java.IO;
using MvvmCross.Platform;
using Peltetix.Cross.Shared.Contracts;
using Peltetix.Plugin.DownloadManager.Core.Abstractions;
using Peltetix.Plugin.DownloadManager.Droid.Impls;
using Peltetix.Plugin.VersionManager.Core;
using Peltetix.Plugin.VersionManager.Droid;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using MvvmCross.Platform.Platform;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Int = System.Int32;
using Environment = Android.OS.Environment;
using Permission = Android.Manifest.Permission;
using Uri = Android.Net.Uri;

namespace Syberex.Droid
{
    public class VersionManagerImpl : DroidVersionManagerBase
    {
        public VersionManagerImpl(string baseUrl
            , Int32 appId
            , IDownloadManager downloadManager)
            : base(baseUrl, appId
                 , downloadManager)
        { }

        /// <summary>
        /// start the update file activity
        /// </summary>
        protected override void InstallAppUpdate(string filePath)
        {
            // A view intent with the package-archive MIME type hands the file to the system
            // installer; NewTask is needed because the activity is started from the application
            // context rather than from an activity.
            var intent = new Intent(Intent.ActionView);


            intent.SetDataAndType(Uri.FromFile(new File(filePath)),
                "application/vnd.android.package-archive");
            intent.SetFlags(ActivityFlags.NewTask);

            Application.Context.StartActivity(intent);
        }

        protected override bool CheckIfFileExists(string filePath) => System.IO.File.Exists(filePath);

        /// <summary>The download's progress as a notification; an error in the error style.</summary>
        protected override void ShowNotification(string message, bool errorStyle)
        {
            // The fixed notification id 2 makes each call replace the previous notification;
            // progress messages are ongoing, so the user cannot swipe them away, while error
            // messages can be dismissed.
            var notification = new Android.Support.V4.App.NotificationCompat.Builder(Application.Context)
                .SetContentTitle(GetAppName())
                .SetContentText(message)
                .SetSmallIcon(Resource.Drawable.ic_notif)
                .SetOngoing(!errorStyle)
                .Build();
            ((NotificationManager)Application.Context.GetSystemService(Context.NotificationService)).Notify(2, notification);
        }

        protected override string GetAppName()
        {
            return Mvx.Resolve<IPeltetixAppGlobals>().AppName;
        }

        protected override string GetDownloadDirectory()
        {
            return Mvx.Resolve<IPeltetixAppGlobals>().TempDownloadsPath;
        }

        protected override async Task<bool> CheckAndRequestPermissionIfNeeded()
        {
            // If storage access is not granted, a message dialog is awaited first and the system
            // request is made after it; only the Storage entry of the result is read, and true is
            // returned only when access ends up granted.
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
            if (status != PermissionStatus.Granted)
            {
                await
                    Mvx.Resolve<IPeltetixDialogService>()
                        .ShowMessageDialog("نیاز به مجوز", "لطفا جهت دانلود نسخه جدید برنامه مجوز دسترسی به حافظه را به برنامه بدهید.");
                var result =
                    await
                        CrossPermissions.Current.RequestPermissionsAsync(
                            Plugin.Permissions.Abstractions.Permission.Storage);
                status = result[Plugin.Permissions.Abstractions.Permission.Storage];

            }
            return status == PermissionStatus.Granted;
        }
    }



}
