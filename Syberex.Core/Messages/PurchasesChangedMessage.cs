namespace Syberex.Core.Messages
{
	using MvvmCross.Plugins.Messenger;

	/// <summary>
	/// Purchases changed message.
	/// </summary>
	public class PurchasesChangedMessage : MvxMessage
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Syberex.Core.Messages.PurchasesChangedMessage"/> class.
		/// </summary>
		/// <param name="sender">Sender.</param>
		public PurchasesChangedMessage(object sender) : base(sender)
		{
		}
	}
}
