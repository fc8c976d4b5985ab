// Stand-in for the device's download manager: it fetches each enqueued address to its destination
// file at a mobile network's pace, answers queries with the status and byte counts, and
// broadcasts when a download completes. The setting ZAKERAN_SERVER (the back end's stand-in)
// receives every request, with its Host kept, as the app's own requests do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Database;

namespace Android.App
{
    public enum DownloadStatus
    {
        Pending = 1,
        Running = 2,
        Paused = 4,
        Successful = 8,
        Failed = 16
    }

    public enum DownloadVisibility
    {
        Visible = 0,
        VisibleNotifyCompleted = 1
    }

    public class DownloadManager : Java.Lang.Object
    {
        public const string ActionDownloadComplete = "android.intent.action.DOWNLOAD_COMPLETE";
        public const string ActionNotificationClicked = "android.intent.action.DOWNLOAD_NOTIFICATION_CLICKED";
        public const string ActionViewDownloads = "android.intent.action.VIEW_DOWNLOADS";
        public const string ExtraDownloadId = "extra_download_id";
        public const string ColumnId = "_id";
        public const string ColumnStatus = "status";
        public const string ColumnReason = "reason";
        public const string ColumnBytesDownloadedSoFar = "bytes_so_far";
        public const string ColumnTotalSizeBytes = "total_size";
        public const string ColumnLocalUri = "local_uri";
        public const string ColumnUri = "uri";
        public const string ColumnTitle = "title";
        public const int ErrorHttpDataError = 1004;
        public const int ErrorFileError = 1001;

        /// <summary>Bytes a second the device's network carries.</summary>
        public static int BytesPerSecond { get; set; } = 256 * 1024;

        private static readonly HttpClient Http = new HttpClient();
        private readonly Dictionary<long, Entry> _downloads = new Dictionary<long, Entry>();
        private long _nextId;

        private class Entry
        {
            public Request Request;
            public DownloadStatus Status = DownloadStatus.Pending;
            public int Reason;
            public long SoFar;
            public long Total = -1;
            public CancellationTokenSource Cancel = new CancellationTokenSource();
        }

        public class Request : Java.Lang.Object
        {
            public Request(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Android.Net.Uri Uri { get; }
            public string Title { get; private set; }
            public string Description { get; private set; }
            public string Destination { get; private set; }

            public Request SetTitle(string title) { Title = title; return this; }
            public Request SetDescription(string description) { Description = description; return this; }
            public Request SetDestinationUri(Android.Net.Uri uri) { Destination = uri.Path; return this; }
            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                Destination = Path.Combine(Android.OS.Environment.GetExternalStoragePublicDirectory(dirType).Path, subPath);
                return this;
            }
            public Request SetDestinationInExternalFilesDir(Context context, string dirType, string subPath)
            {
                Destination = Path.Combine(context.GetExternalFilesDir(dirType).Path, subPath);
                return this;
            }
            /// <summary>
            /// This stub ignores visibility, roaming and MIME type settings, so no notification is
            /// ever shown.
            /// </summary>
            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;
            public Request SetVisibleInDownloadsUi(bool visible) => this;
            public Request SetAllowedOverRoaming(bool allowed) => this;
            /// <summary>
            /// Headers added here are not sent in this stub, whereas Android's DownloadManager
            /// sends them with the request.
            /// </summary>
            public Request AddRequestHeader(string header, string value) => this;
            public Request SetMimeType(string mimeType) => this;
        }

        public class Query : Java.Lang.Object
        {
            public long[] Ids { get; private set; }

            public Query SetFilterById(params long[] ids)
            {
                Ids = ids;
                return this;
            }
        }

        public long Enqueue(Request request)
        {
            Entry entry;
            long id;
            lock (_downloads)
            {
                id = ++_nextId;
                _downloads[id] = entry = new Entry { Request = request };
            }
            Task.Run(() => FetchAsync(id, entry));
            return id;
        }

        private async Task FetchAsync(long id, Entry entry)
        {
            try
            {
                var address = new Uri(entry.Request.Uri.ToString());
                var server = System.Environment.GetEnvironmentVariable("ZAKERAN_SERVER");
                var message = new HttpRequestMessage(HttpMethod.Get, string.IsNullOrEmpty(server) ? address : new Uri(new Uri(server), address.PathAndQuery));
                message.Headers.Host = address.Authority;
                using (var response = await Http.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, entry.Cancel.Token))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Fail(id, entry, (int)response.StatusCode);
                        return;
                    }
                    entry.Total = response.Content.Headers.ContentLength ?? -1;
                    entry.Status = DownloadStatus.Running;
                    Directory.CreateDirectory(Path.GetDirectoryName(entry.Request.Destination));
                    var partial = entry.Request.Destination + ".part";
                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = File.Create(partial))
                    {
                        // Each read is at most a tenth of BytesPerSecond and is followed by a 100
                        // ms pause. At the default 262144 bytes a second, reads are up to 26214
                        // bytes, so a 1048576-byte file takes about four seconds.
                        var buffer = new byte[BytesPerSecond / 10];
                        int read;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length, entry.Cancel.Token)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read);
                            entry.SoFar += read;
                            await Task.Delay(100, entry.Cancel.Token);
                        }
                    }
                    File.Move(partial, entry.Request.Destination, true);
                }
                entry.Status = DownloadStatus.Successful;
                Completed(id);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                Fail(id, entry, ErrorHttpDataError);
            }
        }

        private void Fail(long id, Entry entry, int reason)
        {
            entry.Status = DownloadStatus.Failed;
            entry.Reason = reason;
            Completed(id);
        }

        private static void Completed(long id)
        {
            var intent = new Intent(ActionDownloadComplete);
            intent.PutExtra(ExtraDownloadId, id);
            Application.Context.SendBroadcast(intent);
        }

        public ICursor InvokeQuery(Query query)
        {
            lock (_downloads)
            {
                var rows = _downloads.Where(d => query.Ids == null || query.Ids.Contains(d.Key)).Select(d => new Dictionary<string, object>
                {
                    [ColumnId] = d.Key,
                    [ColumnStatus] = (int)d.Value.Status,
                    [ColumnReason] = d.Value.Reason,
                    [ColumnBytesDownloadedSoFar] = d.Value.SoFar,
                    [ColumnTotalSizeBytes] = d.Value.Total,
                    [ColumnLocalUri] = "file://" + d.Value.Request.Destination,
                    [ColumnUri] = d.Value.Request.Uri.ToString(),
                    [ColumnTitle] = d.Value.Request.Title
                }).ToList();
                return new Cursor(rows);
            }
        }

        /// <summary>Cancels the downloads and deletes what they wrote; returns how many there were.</summary>
        public int Remove(params long[] ids)
        {
            var removed = 0;
            lock (_downloads)
            {
                foreach (var id in ids)
                {
                    if (!_downloads.TryGetValue(id, out var entry))
                        continue;
                    entry.Cancel.Cancel();
                    _downloads.Remove(id);
                    removed++;
                    // Only a completed download's file is deleted here, and the .part file of a
                    // running download stays. Android's remove deletes the downloaded file whether
                    // the download is partial or complete.
                    if (entry.Status == DownloadStatus.Successful && File.Exists(entry.Request.Destination))
                        File.Delete(entry.Request.Destination);
                }
            }
            return removed;
        }
    }
}

namespace Android.Database
{
    using System.Collections.Generic;

    public interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        string GetString(int columnIndex);
        void Close();
    }

    /// <summary>Rows of named columns, read through a position.</summary>
    public class Cursor : Java.Lang.Object, ICursor
    {
        private readonly List<Dictionary<string, object>> _rows;
        private readonly List<string> _columns;
        private int _position = -1;

        public Cursor(List<Dictionary<string, object>> rows)
        {
            _rows = rows;
            _columns = rows.SelectMany(r => r.Keys).Distinct().ToList();
        }

        public int Count => _rows.Count;
        public bool MoveToFirst() => (_position = 0) < _rows.Count;
        public bool MoveToNext() => ++_position < _rows.Count;
        public int GetColumnIndex(string columnName) => _columns.IndexOf(columnName);
        private object Value(int columnIndex) => _rows[_position].TryGetValue(_columns[columnIndex], out var value) ? value : null;
        public int GetInt(int columnIndex) => Convert.ToInt32(Value(columnIndex));
        public long GetLong(int columnIndex) => Convert.ToInt64(Value(columnIndex));
        public string GetString(int columnIndex) => Value(columnIndex)?.ToString();
        public void Close()
        {
        }
    }
}
