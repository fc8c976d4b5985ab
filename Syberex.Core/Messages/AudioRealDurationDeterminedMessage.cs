namespace Syberex.Core.Messages
{
    using MvvmCross.Plugins.Messenger;

    /// <summary>
    /// Carries a track's measured length in milliseconds, along with the sender, to messenger
    /// subscribers.
    /// </summary>
    public class AudioRealDurationDeterminedMessage : MvxMessage
    {
        public AudioRealDurationDeterminedMessage(object sender, int durationInMs) : base(sender)
        {
            DurationInMs = durationInMs;
        }

        public int DurationInMs { get; set; }
    }
}
