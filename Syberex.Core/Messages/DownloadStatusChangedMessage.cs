namespace Syberex.Core.Messages
{
	using MvvmCross.Plugins.Messenger;
	using Syberex.DataAccess.Models;

	/// <summary>
	/// Download status changed message.
	/// </summary>
	public class DownloadStatusChangedMessage : MvxMessage
	{
        public DownloadStatusChangedMessage(object sender, int downloadId, DownloadStatus newStatus, long downloadRefId, string reason) : base(sender)
		{
			// DownloadId is an int while DownloadRefId is a long, so the two identifiers are kept
			// separate.
			DownloadId = downloadId;
			NewStatus = newStatus;
            DownloadRefId = downloadRefId;
            Reason = reason;
		}

		/// <summary>
		/// The download identifier.
		/// </summary>
		public int DownloadId { get; set; }

        public long DownloadRefId { get; set; }

		/// <summary>
		/// The new status.
		/// </summary>
		public DownloadStatus NewStatus { get; set; }

        /// <summary>
        /// Reason is free text and may be null.
        /// </summary>
        public string Reason { get; set; }
	}
}
