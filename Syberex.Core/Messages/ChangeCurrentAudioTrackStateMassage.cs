namespace Syberex.Core.Messages
{
    using MvvmCross.Plugins.Messenger;
    using Syberex.Core.PModels;

    /// <summary>
    /// Messenger payload carrying the AudioTrackState that the current track should take on.
    /// </summary>
    public class ChangeCurrentAudioTrackStateMassage : MvxMessage
    {
        public ChangeCurrentAudioTrackStateMassage(object sender, AudioTrackState newState) : base(sender)
        {
            NewState = newState;
        }

        public AudioTrackState NewState { get; set; }
    }
}
