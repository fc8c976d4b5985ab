/*
 * Declares audio control: a cancellable async start of a track at an optional seek offset
 * defaulting to 0, a settable current track, and transport commands.
 */
using System.Threading;
using System.Threading.Tasks;
using Syberex.Core.PModels;

namespace Syberex.Core.Services
{
    public interface IAudioService
    {
        Task<string> PlayNewAsync(AudioTrack track,CancellationToken token, int InitialSeekValue = 0);

        AudioTrack CurrentTrack { get; set; }

        void TogglePlay();
        void Stop();
        void Forward();
        void Rewind();
    }
}
