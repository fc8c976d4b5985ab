/*
 * Follows one system download at a time, pairing a stored Download record with its Android
 * DownloadManager entry through a reference id. StartAsync subscribes to
 * DownloadStatusChangedMessage, brings the stored running or paused download into line with the
 * system status, and then starts tracking it if one remains. While tracking, a 500 ms timer
 * queries the system download. It publishes DownloadProgressChangedMessage with a percentage while
 * the download runs, and asks IDownloadManager to sync on failure or around a pause. Status
 * messages from other senders start tracking, set the paused flag, or call Stop for the tracked
 * id.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Enums;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Syberex.Core.Messages;
using Syberex.Core.Services;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;
using Syberex.Droid.Messages;
using DownloadStatus = Syberex.DataAccess.Models.DownloadStatus;

namespace Syberex.Droid.Platform
{
    public class RunningDownloadTracker
    {
        private readonly Context _context;
        private readonly IDownloadManager _downloadManager;
        /// <summary>
        /// System DownloadManager id of the followed download; Stop sets it to -1, and the timer
        /// tick ignores any value not above zero.
        /// </summary>
        private long _trackingDownloadRefId = 0;
        private System.Timers.Timer _timer;
        /// <summary>
        /// Stored Download.Id paired with the reference id; it is -1 after Stop.
        /// </summary>
        private int _downloadId;
        /// <summary>
        /// Set by a Paused message so that the next Running tick resyncs; a Paused tick syncs only
        /// while this is false.
        /// </summary>
        private bool _paused;
        /// <summary>
        /// Set once by StartAsync and never cleared, so later StartAsync calls return at once, and
        /// Stop does not undo it.
        /// </summary>
        private bool _isStarted = false;
        private bool _isTracking = false;

        MvxSubscriptionToken _statusToken;

        public RunningDownloadTracker(Context context, IDownloadManager downloadManager)
        {
            _context = context;
            _downloadManager = downloadManager;
        }

        /// <summary>
        /// Resolved from the context on each access, as the messenger and data service below are
        /// resolved from the MvvmCross container on each access.
        /// </summary>
        private Android.App.DownloadManager _systemDownloadManager => (Android.App.DownloadManager)_context.GetSystemService(Context.DownloadService);
        private IMvxMessenger _messenger => MvvmCross.Platform.Mvx.Resolve<IMvxMessenger>();
        private IDataService _dataService => MvvmCross.Platform.Mvx.Resolve<IDataService>();

        //if not started throw exception
        public bool IsTracking
        {
            get
            {
                if (!_isStarted) throw new InvalidOperationException("download tracker is not started");
                return _isTracking;
            }
        }

        //if not started throw exception
        public int GetCurrentDownloadId()
        {
            if (!_isStarted) throw new InvalidOperationException("download tracker not started");
            return _downloadId;
        }

        public async Task StartAsync()
        {
            if (_isStarted) return;
            _isStarted = true;

            // The token is held in a field because MvvmCross messenger subscriptions are weak by
            // default and would otherwise be dropped.
            _statusToken= _messenger.Subscribe<DownloadStatusChangedMessage>(OnDownloadStatusChanged);

            // The stored status is brought into line with the system first, so the record read
            // next reflects the system state.
            await SyncAndUpdateRunningDownloadAsync();


            var download = await GetRunningOrPausedDownload();
            // StartTracking ignores a reference id of zero or less, so a record with no system
            // entry is not followed.
            if (download!=null)
            StartTracking(download.ReferenceId,download.Id);
        }

        private void OnDownloadStatusChanged(DownloadStatusChangedMessage m)
        {
            //if sender is this object
            if (m.Sender.GetType() == typeof(RunningDownloadTracker)) return;

         
            switch (m.NewStatus)
            {
                case DownloadStatus.Running:
                    {
                        // IsTracking throws before StartAsync, but this handler is subscribed only
                        // after _isStarted is set, so the check holds here.
                        if (IsTracking)
                        {
                            // A repeated Running message for the tracked id is ignored; a Running
                            // message for a different id while tracking throws.
                            if (_downloadId == m.DownloadId) return;
                            throw new ArgumentException("duplicated tracking request");
                        }
                        else
                        {
                            StartTracking(m.DownloadRefId, m.DownloadId);
                        }

                        break;
                    }
                case DownloadStatus.Paused:
                    {
                        // Only records the pause; the timer keeps ticking, and the flag is cleared
                        // by a Running tick or by Stop.
                        _paused = true;
                        break;
                    }
                case DownloadStatus.Indeterminate:
                case DownloadStatus.Completed:
                case DownloadStatus.Failed:
                case DownloadStatus.NotDownloaded:
                case DownloadStatus.Pending:
                    {
                        // Each of these states ends tracking only when the message names the
                        // tracked download; messages about other downloads are ignored.
                        if ((IsTracking) && (m.DownloadId == _downloadId))
                        {
                            Stop();
                        }
                        break;
                    }
                default:
                    throw new ArgumentException("download state");
            }
        }

        private void StartTracking(long refId, int downloadId)
        {
            // A non-positive reference id returns without tracking, while a non-positive stored id
            // throws.
            if (refId <= 0) return;
            if (downloadId <= 0) throw new ArgumentException("unexpected download download id");
            _isTracking = true;
            _trackingDownloadRefId = refId;
            _downloadId = downloadId;
            // A fresh timer is created each time tracking starts; Stop disposes it and clears the
            // field.
            InitTImer();
            _timer.Start();
        }

        public void Stop()
        {
            // _isStarted stays true, so IsTracking remains readable after stopping, and a later
            // Running message can start tracking again.
            _downloadId = -1;
            _trackingDownloadRefId = -1;
            _isTracking = false;
            _paused = false;
            _timer?.Stop();
            _timer?.Dispose();
            _timer = null;
        }

        public event EventHandler<DownloadProgressChangedEventArgs> ProgressChanged;

        private void InitTImer()
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread and repeats by default,
            // so ticks continue until Stop.
            _timer = new System.Timers.Timer(500);
            _timer.Elapsed += (sender, e) => { _timer_Elapsed(sender, e); };
        }

        private async void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
       

            // A tick that comes after Stop has reset the id has nothing to follow.
            var refId = _trackingDownloadRefId;
            if (refId <= 0) return;
            // GetDownloadProgress throws only for a non-positive id, which the check above rules
            // out.
            var result = GetDownloadProgress(refId);
            var downloadStatus = result.Item1;
            switch (downloadStatus)
            {
                case DownloadStatus.Running:
                    {
                        if (_paused)
                        {
                            _paused = false;
                            // After a Paused message, the first Running tick resyncs the stored
                            // record once; clearing the flag stops further syncs.
                            await _downloadManager.SyncDownloadAsync(_trackingDownloadRefId);
                        }

                        // Published on every Running tick, about twice a second, with the stored
                        // download id and the whole percentage.
                        _messenger.Publish(new DownloadProgressChangedMessage(this, _downloadId, result.Item2));
                        break;
                    }
                case DownloadStatus.Failed:
                    {
                        // Failed also covers a missing system row; the stored record is synced
                        // while tracking, and then tracking ends.
                        if (IsTracking)
                        {
                            await _downloadManager.SyncDownloadAsync(_trackingDownloadRefId);
                        }
                        Stop();
                        break;
                    }
                case DownloadStatus.Paused:
                    {
                        // The flag is not set here, so this sync repeats on every Paused tick
                        // until a Paused message sets it.
                        if (!_paused)
                        await _downloadManager.SyncDownloadAsync(_trackingDownloadRefId); //sync and update
                        break;
                    }
                // Pending, Completed and other mapped states leave the timer running.
                default:break;
            }
        }

        /// <summary>
        /// Returns the mapped status and a whole percentage; for example 3,000 of 12,000 bytes
        /// gives 25. A missing row is reported as Error with 0.
        /// </summary>
        private System.Tuple<DownloadStatus, int> GetDownloadProgress(long refId)
        {
      
            if (refId <= 0) throw new ArgumentException("Unexpected reference id");

            var cursor = CreateDownloadQuery(refId);
            if ((cursor == null) || !cursor.MoveToFirst())
            {
                cursor?.Close();
                return new System.Tuple<DownloadStatus, int>(DownloadStatus.Failed, 0);
            }
            var downloadStatus = (Android.App.DownloadStatus)cursor.GetInt(cursor.GetColumnIndex(Android.App.DownloadManager.ColumnStatus));
            int bytes_so_far = cursor.GetInt(cursor.GetColumnIndex(Android.App.DownloadManager.ColumnBytesDownloadedSoFar));
            int total_size = cursor.GetInt(cursor.GetColumnIndex(Android.App.DownloadManager.ColumnTotalSizeBytes));
            cursor.Close();
            // Float division, then truncation: 1,999 of 4,000 gives 49.975, cast to 49; a total of
            // zero or less gives 0.
            var progress = total_size > 0 ? (int)((float)bytes_so_far / (float)total_size * 100) : 0;

            var status = DownloadHelper.DownloadStatusMap[downloadStatus];
            return new System.Tuple<DownloadStatus, int>(status, progress);
        }

        private async Task SyncAndUpdateRunningDownloadAsync()
        {
            var download = await GetRunningOrPausedDownload();
            if (download == null) return;

            //get current system download status
            var systemDownStatus = GetSystemDownStatus(download.ReferenceId);
            // -1 means the system has no row for the reference id; the record is then stored as
            // Failed with no error message.
            if (systemDownStatus == -1)
            {
                await _downloadManager.UpdateDownloadStatus(download, DownloadStatus.Failed);
                return;
            }

            // Nothing is written when the mapped system status already equals the stored status.
            if (DownloadHelper.DownloadStatusMap[(Android.App.DownloadStatus)systemDownStatus] == download.Status) return;

            switch ((Android.App.DownloadStatus)systemDownStatus)
            {

                case Android.App.DownloadStatus.Pending:
                case Android.App.DownloadStatus.Running:
                case Android.App.DownloadStatus.Paused:
                case Android.App.DownloadStatus.Successful:
                    await _downloadManager.UpdateDownloadStatus(download, DownloadHelper.DownloadStatusMap[(Android.App.DownloadStatus)systemDownStatus]);
                    break;
                case Android.App.DownloadStatus.Failed:
                    {
                        // The system is queried a second time, and that code is passed with the
                        // reference id to GetErrorMessage.
                        await _downloadManager.UpdateDownloadStatus(download, DownloadStatus.Failed, DownloadHelper.GetErrorMessage(GetSystemDownStatus(download.ReferenceId),download.ReferenceId));
                        break;
                    }
                default: break;
            }

        }


        private async Task<Download> GetRunningOrPausedDownload()
        {
            // A running record takes precedence over a paused one; the result is null when neither
            // exists.
            return await _dataService.GetRunningDownloadAsync() ??
               await _dataService.GetPausedDownloadAsync();
        }

        private int GetSystemDownStatus(long refId)
        {
            Android.App.DownloadManager.Query query = new Android.App.DownloadManager.Query();
            query.SetFilterById(refId);

            var cursor = _systemDownloadManager.InvokeQuery(query);

            // Returns the raw status column, or -1 when the cursor is null or empty; the cursor is
            // closed on both paths.
            if ((cursor != null) && cursor.MoveToFirst())
            {
                var statusColumnIndex = cursor.GetColumnIndex(Android.App.DownloadManager.ColumnStatus);
                var status = cursor.GetInt(statusColumnIndex);
                cursor.Close();
                return status;
            }

            cursor?.Close();
            return -1;
        }

        /// <summary>
        /// The caller owns the returned cursor and must close it, as GetDownloadProgress does.
        /// </summary>
        private ICursor CreateDownloadQuery(long refId)
        {
            Android.App.DownloadManager.Query query = new Android.App.DownloadManager.Query();
            query.SetFilterById(refId);

            return _systemDownloadManager.InvokeQuery(query);
        }
    }
}
