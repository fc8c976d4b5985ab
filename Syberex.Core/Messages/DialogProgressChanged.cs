namespace Syberex.Core.Messages
{
	using MvvmCross.Plugins.Messenger;

	/// <summary>
	/// Dialog progress changed.
	/// </summary>
	public class DialogProgressChanged : MvxMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Syberex.Core.Messages.DialogProgressChanged"/> class.
		/// </summary>
		/// <param name="sender">Sender.</param>
		public DialogProgressChanged(object sender) : base(sender)
		{
		}
	}
}
