namespace Syberex.Core.Messages
{
	using MvvmCross.Plugins.Messenger;

	/// <summary>
	/// Current track changed message.
	/// </summary>
	public class CurrentTrackChangedMessage : MvxMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Syberex.Core.Messages.CurrentTrackChangedMessage"/> class.
		/// </summary>
		/// <param name="sender">Sender.</param>
		public CurrentTrackChangedMessage(object sender) : base(sender)
		{
		}

        /// <summary>
        /// Both ids are nullable, so the first or last track change can carry no id on one side.
        /// </summary>
        public int? PreContentId { get; set; }
        public int? CurrentContentId { get; set; }
	}
}
