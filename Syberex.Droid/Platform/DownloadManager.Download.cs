using System.Threading.Tasks;
using Syberex.Common;
using Syberex.DataAccess.Models;

namespace Syberex.Droid.Platform
{
    public partial class DownloadManager
    {
        /// <summary>
        /// Hands the download to the system downloader, to the item's local file, and records it as
        /// running under the system's reference id, which the tracker then follows.
        /// </summary>
        private async Task DoDownloadAsync(Download download)
        {
            _preparingToDownload = true;
            try
            {
                var request = new Android.App.DownloadManager.Request(Android.Net.Uri.Parse(download.Url))
                    .SetTitle(download.Title)
                    .SetDescription(download.MadahName)
                    .SetDestinationUri(Android.Net.Uri.FromFile(new Java.IO.File(FileHelper.GetLocalFileFullPath(download.MadahiId.ToString()))));
                download.ReferenceId = _systemDownloadManager.Enqueue(request);
                await UpdateDownloadStatus(download, DownloadStatus.Running);
            }
            finally
            {
                _preparingToDownload = false;
            }
        }
    }
}
