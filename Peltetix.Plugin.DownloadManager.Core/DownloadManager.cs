// The maker's download manager plugin, cross-platform half: a file to download, its status and
// progress, and the manager's contract that each platform fulfils.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Peltetix.Plugin.DownloadManager.Core.Enums;

namespace Peltetix.Plugin.DownloadManager.Core.Enums
{
    public enum DownloadStatus
    {
        Enqueue,
        Started,
        Downloaded,
        Error
    }
}

namespace Peltetix.Plugin.DownloadManager.Core
{
    public class DownloadRequest
    {
        public DownloadRequest(string title, string description, string url, IDictionary<string, string> headers, string fileName)
        {
            Title = title;
            Description = description;
            Url = url;
            Headers = headers;
            FileName = fileName;
        }

        public string Title { get; }
        public string Description { get; }
        public string Url { get; }
        public IDictionary<string, string> Headers { get; }
        public string FileName { get; }
    }

    /// <summary>One download: where from, where to, its status and its progress in percent.</summary>
    public class DownloadFile : Abstractions.IDownloadFile
    {
        private DownloadStatus _status;

        public DownloadFile(DownloadRequest request, string destinationUrl)
        {
            Request = request;
            DestinationUrl = destinationUrl;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DownloadRequest Request { get; }
        public string DownloadUrl => Request.Url;
        public string DestinationUrl { get; }
        public Progress<int> Progress { get; } = new Progress<int>();
        /// <summary>The platform's own id for this download once it is started.</summary>
        public long Id { get; set; }

        public DownloadStatus Status
        {
            get => _status;
            set
            {
                if (_status == value) return;
                _status = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
            }
        }

        public void ReportProgress(int percent) => ((IProgress<int>)Progress).Report(percent);

        public bool Exists() => File.Exists(DestinationUrl);
    }
}

namespace Peltetix.Plugin.DownloadManager.Core.Abstractions
{
    public interface IDownloadFile : INotifyPropertyChanged
    {
        string DownloadUrl { get; }
        string DestinationUrl { get; }
        DownloadStatus Status { get; }
        Progress<int> Progress { get; }
        bool Exists();
    }

    public interface IDownloadManager
    {
        /// <summary>Completes once the queue holds the downloads the platform already knows.</summary>
        Task InitialingTask { get; }

        IEnumerable<IDownloadFile> Queue { get; }

        IDownloadFile CreateDownloadFile(DownloadRequest request, string destinationPath);

        /// <summary>Starts the download; returns 1 when the file is already downloaded, else 0.</summary>
        int Start(IDownloadFile file, bool mobileNetworkAllowed);

        void Cancel(IDownloadFile file);
    }
}
