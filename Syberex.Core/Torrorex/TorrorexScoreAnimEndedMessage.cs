namespace Syberex.Core.Torrorex
{
    using MvvmCross.Plugins.Messenger;

    /// <summary>
    /// Sent by the score button once its count-up animation has finished.
    /// </summary>
    public class TorrorexScoreAnimEndedMessage : MvxMessage
    {
        public TorrorexScoreAnimEndedMessage(object sender) : base(sender)
        {
        }
    }
}
