using MvvmCross.Plugins.Messenger;

namespace Syberex.Droid.Messages
{
    /// <summary>How far, in percent, the download being tracked has come.</summary>
    public class DownloadProgressChangedMessage : MvxMessage
    {
        public DownloadProgressChangedMessage(object sender, int downloadId, int progress) : base(sender)
        {
            DownloadId = downloadId;
            Progress = progress;
        }

        public int DownloadId { get; }
        public int Progress { get; }
    }
}
