/*
 * Keeps the shared state and bookkeeping for audio players, while subclasses supply the playback
 * itself through PlayNewAsync, TogglePlay, Stop, Forward and Rewind. Assigning CurrentTrack
 * records the outgoing track in viewing history unless it was still loading, then publishes a
 * message carrying the previous and new content ids. State-change messages from the messenger are
 * applied to whichever track is current at that moment. The file also declares the event args used
 * to report download progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Plugins.Messenger;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Syberex.Core.Messages;
using Syberex.Core.PModels;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;
using MvvmCross.Platform;

namespace Syberex.Core.Services
{
    public abstract class AudioServiceBase : IAudioService
    {
        private readonly IPeltetixDialogService _dialogService;
		private AudioTrack _currentTrack;
        private MvxSubscriptionToken _token;
        private readonly IDataService _usrDataService;
        public abstract Task<string> PlayNewAsync(AudioTrack track, CancellationToken token,int InitialSeekValue = 0);
        public abstract void TogglePlay();
        public abstract void Stop();
        public abstract void Forward();
        public abstract void Rewind();

        protected AudioServiceBase(IPeltetixDialogService dialogService,IDataService usrDataService)
        {
            _usrDataService = usrDataService;
            _dialogService = dialogService;
            // The token is kept in a field because MvvmCross messenger subscriptions hold their
            // handler weakly by default, so dropping the token could let the handler stop
            // receiving messages.
            _token = _messenger.Subscribe<ChangeCurrentAudioTrackStateMassage>((x) =>
            {
                ChangeState(x.NewState);
            });
        }

        private IMvxMessenger _messenger => Mvx.Resolve<IMvxMessenger>();

        public AudioTrack CurrentTrack {
			get { return _currentTrack; }
			set { 
				// Reassigning the same instance does nothing, so it writes no history entry and
				// publishes no change message.
				if (value == _currentTrack)
					return;

                // This is captured before the field is overwritten so the message can report both
                // ids; it is null when there was no previous track.
                var currentContentId = _currentTrack?.ContentWrapper.Content.Id;
                if (_currentTrack != null && _currentTrack.CurrentState != AudioTrackState.Loading)
				    AddToViewingHistoryAsync(_currentTrack);
				_currentTrack = value;
                Mvx.Resolve<IMvxMessenger>().Publish(new CurrentTrackChangedMessage(this)
                {
                    PreContentId = currentContentId,
                    CurrentContentId = value?.ContentWrapper.Content.Id
                });
			}
		}

        /// <summary>
        /// Messages that arrive while no track is current are dropped.
        /// </summary>
        private void ChangeState(AudioTrackState state)
        {
            if (CurrentTrack != null)
                CurrentTrack.CurrentState = state;
        }

	    /// <summary>
	    /// Protected so that subclasses can use it: it shows a fixed connection-error dialog and
	    /// then stops playback through the subclass's Stop.
	    /// </summary>
	    protected void OnError()
	    {
            Mvx.Resolve<IPeltetixDialogService>().ShowMessageDialog("خطا در برقراری ارتباط",
               "لطفا از وجود اتصال اینترنت اطمینان حاصل نمائید.","تایید",PeltetixDialogStyles.Flat);

	        Stop();
        }

        private async Task AddToViewingHistoryAsync(AudioTrack toAdd)
        {
            // A resume position is stored only past 35 seconds with at least 8 seconds left; for
            // example, position 40000 of 45000 leaves 5000, so 0 is stored.
            var toSeek = (toAdd.CurrentPosition > 35000) && (( toAdd.DurationInMilliSec - toAdd.CurrentPosition )>= 8000) ? toAdd.CurrentPosition : 0;

            try
            {
                await _usrDataService.InsertOrUpdateViewHistoryAsync(new ViewHistory()
                {
                    Title = toAdd.ContentWrapper.Content.Title,
                    MadahName = toAdd.ContentWrapper.Content.MadahName,
                    RealDuration = toAdd.DurationInMilliSec,
                    Duration = toAdd.ContentWrapper.Content.Duration,
                    Url = toAdd.ContentWrapper.Content.FileName,
                    PhotoName = toAdd.ContentWrapper.Content.PhotoName,
                    ContentId = toAdd.ContentWrapper.Content.Id,
                    ParentId = toAdd.ContentWrapper.Content.ParentId,
                    DateTime = DateTime.Now,
                    SeenPosition = toSeek
                }).ConfigureAwait(false);
            } catch(Exception)
            {
                // Any exception from the data service is logged under a tag and swallowed, so a
                // history failure never reaches the caller.
                Mvx.TaggedError("Brimelor", "failed to inserting to viewing history");
            }
        } 

    }

    /// <summary>
    /// Pairs a progress value with the id of the download it belongs to.
    /// </summary>
    public class DownloadProgressChangedEventArgs : EventArgs {
        public DownloadProgressChangedEventArgs(int progress, int downloadId) {
            this.Progress = progress;
            this.DownloadId = downloadId;
        }

        public int Progress { get; set; }

        public int DownloadId { get; set; }
    }
}
