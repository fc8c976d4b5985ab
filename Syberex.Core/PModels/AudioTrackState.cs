/*
 * Lists the four playback states an audio track can be in.
 */
namespace Syberex.Core.PModels
{
    public enum AudioTrackState
    {
        Playing,
        Paused,
        Loading,
        Stoped
    }
}
