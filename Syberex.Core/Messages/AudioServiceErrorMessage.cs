namespace Syberex.Core.Messages
{
	using MvvmCross.Plugins.Messenger;

	/// <summary>
	/// Audio service error message.
	/// </summary>
	public class AudioServiceErrorMessage : MvxMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Syberex.Core.Messages.AudioServiceErrorMessage"/> class.
		/// </summary>
		/// <param name="sender">Sender.</param>
		public AudioServiceErrorMessage(object sender) : base(sender)
		{
		}
	}
}
