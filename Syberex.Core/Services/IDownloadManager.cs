/*
 * Declares an asynchronous download manager that queues requests, syncs by a long reference id,
 * queries, cancels, re-downloads and updates status, and raises a progress event.
 */
using System;
using System.Threading.Tasks;
using Syberex.Core.PModels;
using Syberex.DataAccess.Models;

namespace Syberex.Core.Services
{
    public interface IDownloadManager
    {
        Task EnqueueAsync (DownloadRequest request);

        Task SyncDownloadAsync (long referenceId);

        Task<DownloadStatus> GetDownloadStatusAsync (int id);

        Task CancelOrRemoveDownloadAsync(int id);

        Task RedownloadAsync(int madahiId);

        Task EnsureSetup();

        /// <summary>
        /// The error argument defaults to an empty string when the caller passes no error text.
        /// </summary>
        Task UpdateDownloadStatus(Download download, DownloadStatus status, string error = "");
        event EventHandler<DownloadProgressChangedEventArgs> ProgressChanged;

    }
}
