// The maker's download manager plugin, Android half: downloads through the device's download
// manager, with the queue, statuses and progress of the cross-platform half.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Peltetix.Plugin.DownloadManager.Core;
using Peltetix.Plugin.DownloadManager.Core.Abstractions;
using Peltetix.Plugin.DownloadManager.Core.Enums;
using SystemDownloadManager = Android.App.DownloadManager;
using SystemDownloadStatus = Android.App.DownloadStatus;
using DownloadStatus = Peltetix.Plugin.DownloadManager.Core.Enums.DownloadStatus;

namespace Peltetix.Plugin.DownloadManager.Droid.Impls
{
    /// <summary>
    /// Keeps its own list of the downloads it started. It follows each one by polling the Android
    /// download manager.
    /// </summary>
    public class DownloadManagerImpl : IDownloadManager
    {
        private readonly List<DownloadFile> _queue = new List<DownloadFile>();

        /// <summary>
        /// Fetched from the application context on every use.
        /// </summary>
        private static SystemDownloadManager SystemManager => (SystemDownloadManager)Application.Context.GetSystemService(Context.DownloadService);

        /// <summary>The device keeps no downloads of an earlier run here, so the queue is ready at once.</summary>
        public Task InitialingTask => Task.CompletedTask;

        public IEnumerable<IDownloadFile> Queue
        {
            get
            {
                // Returns a copy taken under the lock, so callers can enumerate it while Start or
                // Cancel changes the list.
                lock (_queue) return _queue.ToList();
            }
        }

        public IDownloadFile CreateDownloadFile(DownloadRequest request, string destinationPath) => new DownloadFile(request, destinationPath);

        public int Start(IDownloadFile file, bool mobileNetworkAllowed)
        {
            var download = (DownloadFile)file;
            // If a file already exists at the destination, nothing is requested: the status
            // becomes Downloaded, 1 is returned, and the file never enters the queue.
            if (download.Exists())
            {
                download.Status = DownloadStatus.Downloaded;
                return 1;
            }
            var request = new SystemDownloadManager.Request(Android.Net.Uri.Parse(download.DownloadUrl))
                .SetTitle(download.Request.Title)
                .SetDescription(download.Request.Description)
                .SetDestinationUri(Android.Net.Uri.FromFile(new Java.IO.File(download.DestinationUrl)));
            // The id from the system is what Cancel and Track use to find this download.
            download.Id = SystemManager.Enqueue(request);
            download.Status = DownloadStatus.Enqueue;
            lock (_queue) _queue.Add(download);
            // Polling begins only once the id has been set.
            Track(download);
            return 0;
        }

        public void Cancel(IDownloadFile file)
        {
            var download = (DownloadFile)file;
            lock (_queue) _queue.Remove(download);
            // An id of 0 means the download was never enqueued, for example when Start found the
            // file already present. In that case it is only removed from the list.
            if (download.Id > 0)
                SystemManager.Remove(download.Id);
        }

        /// <summary>Follows the download's status and progress until it ends or is cancelled.</summary>
        private void Track(DownloadFile download)
        {
            // Captured on the thread that calls Start. Timer callbacks run on the thread pool, so
            // status and progress changes, which raise PropertyChanged, are posted back here when
            // a context exists.
            var context = SynchronizationContext.Current;
            // Declared before it is assigned so the callback can dispose its own timer.
            Timer timer = null;
            timer = new Timer(_ =>
            {
                var cursor = SystemManager.InvokeQuery(new SystemDownloadManager.Query().SetFilterById(download.Id));
                // When no row is found for the id, the download is gone (Cancel removes it), so
                // polling stops.
                if (!cursor.MoveToFirst())
                {
                    timer.Dispose();
                    return;
                }
                var status = (SystemDownloadStatus)cursor.GetInt(cursor.GetColumnIndex(SystemDownloadManager.ColumnStatus));
                var soFar = cursor.GetLong(cursor.GetColumnIndex(SystemDownloadManager.ColumnBytesDownloadedSoFar));
                var total = cursor.GetLong(cursor.GetColumnIndex(SystemDownloadManager.ColumnTotalSizeBytes));
                SendOrPostCallback update = state =>
                {
                    if (status == SystemDownloadStatus.Running)
                        download.Status = DownloadStatus.Started;
                    // Progress is skipped while the total is not positive, which also avoids
                    // dividing by zero. For example, 512 of 2048 bytes reports 25.
                    if (total > 0)
                        download.ReportProgress((int)(soFar * 100 / total));
                    if (status == SystemDownloadStatus.Successful)
                        download.Status = DownloadStatus.Downloaded;
                    else if (status == SystemDownloadStatus.Failed)
                        download.Status = DownloadStatus.Error;
                };
                // Without a context, such as when Start runs on a pool thread, the update runs
                // here on the timer's thread.
                if (context != null)
                    context.Post(update, null);
                else
                    update(null);
                // Only success or failure ends polling; pending, paused or running downloads keep
                // being polled.
                if (status == SystemDownloadStatus.Successful || status == SystemDownloadStatus.Failed)
                    timer.Dispose();
            }, null, 200, 200);
        }
    }
}
