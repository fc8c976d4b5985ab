/*
 * Keeps a queue of file downloads in the app's data store and hands them one at a time to
 * Android's system download manager. Requests become Download records keyed by their MadahiId, and
 * a download starts at once only when no download is being tracked; otherwise it is stored as
 * Pending. SyncDownloadAsync copies the system manager's status for a reference id into the stored
 * record, and after each sync or removal the oldest Pending record is started if nothing is
 * running. Every status change is saved and then published on the messenger, and progress messages
 * from the messenger are re-raised as the ProgressChanged event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Enums;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid;
using MvvmCross.Plugins.Messenger;
using Syberex.Common;
using Syberex.Core.Messages;
using Syberex.Core.PModels;
using Syberex.Core.Services;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;
using Syberex.Droid.Messages;

namespace Syberex.Droid.Platform
{
    public partial class DownloadManager : IDownloadManager
    {
        /// <summary>
        /// While set, EnqueueAsync returns without starting or storing a download whose file is not
        /// already on disk.
        /// </summary>
        bool _preparingToDownload;
        bool _isInitialized;
        /// <summary>
        /// Created in EnsureSetup, so the enqueue and queue methods need EnsureSetup to have run
        /// first.
        /// </summary>
        RunningDownloadTracker _tracker;
        /// <summary>
        /// Kept in a field so the messenger subscription made in the constructor stays alive for
        /// the life of this object.
        /// </summary>
        MvxSubscriptionToken _token;

        public DownloadManager()
        {
            _token = _messenger.Subscribe<DownloadProgressChangedMessage>(m =>
            {
                ProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs(m.Progress, m.DownloadId));
            });
        }

        /// <summary>
        /// These services are resolved from the container again on every access rather than cached.
        /// </summary>
        private IAppSpecificValues AppGlobals => Mvx.Resolve<IAppSpecificValues>();

        private IDataService _dataService => Mvx.Resolve<IDataService>();

        private Context _context => Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;

        private IMvxMessenger _messenger => Mvx.Resolve<IMvxMessenger>();

        public Android.App.DownloadManager _systemDownloadManager => (Android.App.DownloadManager)_context.GetSystemService(Context.DownloadService);

        public event EventHandler<DownloadProgressChangedEventArgs> ProgressChanged;

        public async Task EnqueueAsync(DownloadRequest request)
        {
            await EnqueueAsync(CreateNewDownloadObject(request));
        }

        /// <summary>
        /// Id and MadahiId get the same value, so the id-based lookups, the removal and the local
        /// file path all use the MadahiId.
        /// </summary>
        private Download CreateNewDownloadObject(DownloadRequest request)
        {
            return new Download
            {
                Id = request.MadahiId,
                Title = request.Title,
                Description = request.Description,
                Url = request.Url,
                MadahiId = request.MadahiId,
                MadahId = request.MadahId,
                MadahName = request.MadahName,
                Date = DateTime.UtcNow,
                Duration = request.Duration,
                Status = DownloadStatus.Pending
            };
        }

        /// <summary>
        /// A file already on disk is marked Completed without any network work. Otherwise the
        /// download starts now if the tracker is idle, or is saved as Pending so that
        /// StartNewFromQueueIfNeededAsync picks it up later.
        /// </summary>
        private async Task EnqueueAsync(Download toDownlaod)
        {
            var localFilePath = FileHelper.GetLocalFileFullPath(toDownlaod.MadahiId.ToString());
            if (File.Exists(localFilePath))
            {
                await UpdateDownloadStatus(toDownlaod, DownloadStatus.Completed);
            }
            else
            {
                if (_preparingToDownload)
                    return;

                if (!_tracker.IsTracking)
                {
                    await DoDownloadAsync(toDownlaod);
                }
                else
                {
                    await UpdateDownloadStatus(toDownlaod, DownloadStatus.Pending);
                }
            }
        }

        private void PublishStatusChangedMessage(int downloadId, long refId, DownloadStatus newStatus, string reason)
        {
            _messenger.Publish(new DownloadStatusChangedMessage(this, downloadId, newStatus, refId, reason));
        }

        /// <summary>
        /// The cursor is closed before the awaited updates in both branches. A status code that
        /// matches no case leaves the record unchanged, but the queue is still checked.
        /// </summary>
        public async Task SyncDownloadAsync(long referenceId)
        {
            var query = new Android.App.DownloadManager.Query();
            query.SetFilterById(referenceId);

            ICursor cursor = _systemDownloadManager.InvokeQuery(query);
            if (cursor.MoveToFirst())
            {
                int status = cursor.GetInt(cursor.GetColumnIndex(Android.App.DownloadManager.ColumnStatus));
                cursor.Close();

                switch (status)
                {
                    case (int)Android.App.DownloadStatus.Pending:
                        await UpdateDownloadStatus(referenceId, DownloadStatus.Pending);
                        break;
                    case (int)Android.App.DownloadStatus.Running:
                        await UpdateDownloadStatus(referenceId, DownloadStatus.Running);
                        break;
                    case (int)Android.App.DownloadStatus.Paused:
                        await UpdateDownloadStatus(referenceId, DownloadStatus.Paused);
                        break;
                    case (int)Android.App.DownloadStatus.Failed:
                        // The failure reason needs a second query, because the first cursor is
                        // already closed.
                        var reason = GetSystermDownReason(referenceId);
                        await UpdateDownloadStatus(referenceId, DownloadStatus.Failed, DownloadHelper.GetErrorMessage(reason,referenceId));
                        break;
                    case (int)Android.App.DownloadStatus.Successful:
                        await UpdateDownloadStatus(referenceId, DownloadStatus.Completed);
                        break;
                    default:
                        break;
                }

                await StartNewFromQueueIfNeededAsync();
            }
            else
                cursor.Close();
        }

        public async Task<DownloadStatus> GetDownloadStatusAsync(int id)
        {
            var download = await _dataService.GetDownloadByIdAsync(id);
            // A missing record gives Indeterminate instead of null.
            return download?.Status ?? DownloadStatus.Indeterminate;

        }

        /// <summary>
        /// Looks the record up by its system reference id and does nothing if none matches. Only
        /// this overload shows a snackbar, and only for Completed or Failed, before it publishes
        /// the change.
        /// </summary>
        private async Task UpdateDownloadStatus(long refId, DownloadStatus status, string error = "")
        {
            var download = await _dataService.GetDownloadByRefIdAsync(refId);
            if (download != null)
            {
                download.ErrorMessage = error;
                download.Status = status;
                download.Date = DateTime.UtcNow;

                await _dataService.InsertOrUpdateDownloadAsync(download);

                if (download.Status == DownloadStatus.Completed)
                {
                    Mvx.Resolve<IPeltetixDialogService>().ShowSnackBar($"دانلود فایل «{download.Title}» با موفقیت انجام شد.",
                     ToastLenght.Long, PeltetixDialogStyles.Success);
                }
                else if (download.Status == DownloadStatus.Failed)
                {
                    Mvx.Resolve<IPeltetixDialogService>().ShowSnackBar($"خطا در دانلود فایل {download.Title}",
                     ToastLenght.Long, PeltetixDialogStyles.Error);
                }

                PublishStatusChangedMessage(download.Id, refId, status, download.ErrorMessage);
            }
        }

        /// <summary>
        /// Resetting Date here also moves the record to the back of the Pending queue, because the
        /// queue is ordered by Date.
        /// </summary>
        public async Task UpdateDownloadStatus(Download download, DownloadStatus status, string error = "")
        {
            download.Status = status;
            download.Date = DateTime.UtcNow;
            download.ErrorMessage = error;

            await _dataService.InsertOrUpdateDownloadAsync(download);

            PublishStatusChangedMessage(download.Id, download.ReferenceId, status, error);
        }

        /// <summary>
        /// The system download is removed only when the running or paused record has this id.
        /// Errors from that removal are ignored, so the stored record and the local file are still
        /// removed.
        /// </summary>
        public async Task CancelOrRemoveDownloadAsync(int id)
        {
            var runningDownload = await GetRunningDownloadAsync();


            if (runningDownload != null && runningDownload.Id == id)
            {
                try
                {
                    _systemDownloadManager.Remove(runningDownload.ReferenceId);
                }
                catch (Exception)
                {

                }
            }

            await _dataService.RemoveDownlaodAsync(id);
            // A reference id of -1 with Indeterminate tells subscribers that the record no longer
            // exists.
            PublishStatusChangedMessage(id, -1, DownloadStatus.Indeterminate, string.Empty);
            var localFilePath = FileHelper.GetLocalFileFullPath(id.ToString());
            if (File.Exists(localFilePath))
            {
                File.Delete(localFilePath);
            }

            // The queue is checked whenever a running or paused record existed, even if the
            // cancelled item was a different one.
            if (runningDownload != null)
                await StartNewFromQueueIfNeededAsync();
        }

        /// <summary>
        /// Throws ArgumentException when there is no stored record. Marking the record Pending
        /// first refreshes its Date, and EnqueueAsync then starts it at once if the tracker is
        /// idle.
        /// </summary>
        public async Task RedownloadAsync(int madahiId)
        {
            var download = await _dataService.GetDownloadByIdAsync(madahiId);
            if (download == null)
                throw new ArgumentException("downloadId");

            await UpdateDownloadStatus(download, DownloadStatus.Pending);
            await EnqueueAsync(download);
        }

        /// <summary>
        /// Runs the setup only once: it starts the tracker, and then resumes any Pending work left
        /// from before.
        /// </summary>
        public async Task EnsureSetup()
        {

            if (!_isInitialized)
            {
                _tracker = new RunningDownloadTracker(_context, this);
                await _tracker.StartAsync();
                await StartNewFromQueueIfNeededAsync();

                _isInitialized = true;
            }
        }

        public async Task<Download> GetRunningDownloadAsync()
        {
            // A Paused record counts as the current download when no record is Running.
            return await _dataService.GetRunningDownloadAsync() ?? await _dataService.GetPausedDownloadAsync();
        }
        /// <summary>
        /// Returns the system manager's reason code for the download, or -1 when the query finds no
        /// row.
        /// </summary>
        private int GetSystermDownReason(long refId)
        {
            var query = new Android.App.DownloadManager.Query();
            query.SetFilterById(refId);
            ICursor cursor = _systemDownloadManager.InvokeQuery(query);
            if (cursor != null && cursor.MoveToFirst())
            {
                var reasonIndex = cursor.GetColumnIndex(Android.App.DownloadManager.ColumnReason);
                var reason = cursor.GetInt(reasonIndex);
                cursor.Close();
                return reason;
            }
            cursor?.Close();
            return -1;
        }
        /// <summary>
        /// A tracker id of zero or less means no download is in flight. The oldest Pending record
        /// by Date is then started: for example, with A saved at 10:00 and B at 10:05, A starts
        /// first.
        /// </summary>
        private async Task StartNewFromQueueIfNeededAsync()
        {
            if (_tracker.GetCurrentDownloadId() <= 0)
            {
                var downloads = await GetPendingDownloadsAsync();
                var sorted = downloads.OrderBy(x => x.Date);

                if (sorted.Any())
                {
                    var download = sorted.First();
                    await DoDownloadAsync(download);
                }
            }
        }

        /// <summary>
        /// Returns every stored record whose status is Pending, in the order the data service gives
        /// them. Callers sort them themselves.
        /// </summary>
        public async Task<IEnumerable<Download>> GetPendingDownloadsAsync()
        {
            return await _dataService.GetAllWithStatusAsync(DownloadStatus.Pending);
        }
    }
}
