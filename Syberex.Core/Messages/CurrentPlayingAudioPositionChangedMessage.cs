/*
 * Messenger payload reporting a new playback position for the audio with the given id, so a
 * subscriber can tell which track the position belongs to.
 */
namespace Syberex.Core.Messages
{
	using MvvmCross.Plugins.Messenger;

	/// <summary>
	/// Audio service position changed message.
	/// </summary>
    public class CurrentPlayingAudioPositionChangedMessage : MvxMessage
    {
        public CurrentPlayingAudioPositionChangedMessage(object sender, int newPosition, int audioId) : base(sender)
        {
            NewPosition = newPosition;
            AudioId = audioId;
        }

		public int AudioId { get; set; }
        public int NewPosition { get; set; }
    }
}
