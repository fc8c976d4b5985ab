/*
 * Started with a system download reference id, it asks the resolved IDownloadManager to sync that
 * download, then stops itself once the sync has finished. The service cannot be bound, and
 * NotSticky means the system does not restart it.
 */
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Platform;
using Syberex.Core.Services;

namespace Syberex.Droid.Services
{
    /// <summary>Brings a download that the system downloader has finished into the app's records.</summary>
    [Service]
    public class DownloadService : Service
    {
        public const string ExtraCmpletedDownloadReferenceId = nameof(ExtraCmpletedDownloadReferenceId);

        public override IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // -1 stands in for a missing extra, and the positive check below filters it out.
            var referenceId = intent.GetLongExtra(ExtraCmpletedDownloadReferenceId, -1);
            if (referenceId > 0)
                SyncAsync(referenceId);
            return StartCommandResult.NotSticky;
        }

        private async void SyncAsync(long referenceId)
        {
            await Mvx.Resolve<IDownloadManager>().SyncDownloadAsync(referenceId);
            StopSelf();
        }
    }
}
