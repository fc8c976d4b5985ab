/*
 * Player screen state that turns UI commands into calls on the shared audio service and download
 * manager. CurrentTrack follows the service's track only while the view is visible: OnNavigationTo
 * copies it, the messenger subscription refreshes it on track changes, and OnNavigationFrom clears
 * it. Selecting an item builds a loading AudioTrack, loads any saved viewing position, asks
 * whether to resume, then hands off to PlayAudioTrackAsync. That method cancels the previous
 * playback token before starting the new track, and shows the upgrade alert when the service
 * answers "NoLicense". Downloads pass a re-entry flag, a license check and a storage permission
 * check before the current track is enqueued.
 */
using InAppBilling.Core.Abstracts;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Peltetix.Plugins.Dialogs.Core.Configs;
using MvvmCross.Plugins.Messenger;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ReactiveUI;
using Torrorex.Cross.Core.PModels;
using Torrorex.DataAccess.Models;
using System;
using System.Threading;
using System.Threading.Tasks;
using Syberex.Core.Assets.Config;
using Syberex.Core.Exts;
using Syberex.Core.Messages;
using Syberex.Core.PModels;
using Syberex.Core.Services;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;
using InfoResource = Syberex.Core.Assets.Resources.InfoResource;
using Peltetix.Plugins.Dialogs.Core.Contracts;

namespace Syberex.Core.ViewModels
{
    public class PlayerOwnerViewModel : ViewModelBase, IPlayerOwnerViewModel
    {
        //..Members
        protected readonly IAudioService AudioService;
        protected readonly IDownloadManager DownloadManager;
        protected readonly IDataService DataService;
        protected readonly IPeltetixDialogService DialogService;
        /// <summary>
        /// Replaced on every new play in PlayAudioTrackAsync, so only the most recent PlayNewAsync
        /// call holds an uncancelled token.
        /// </summary>
        protected CancellationTokenSource CurrentPlayingCts = new CancellationTokenSource();
        private AudioTrack _currentTrack;
        private IMvxCommand _rewindCommand;
        private IMvxCommand _playPauseCommand;
        private IMvxCommand _forwardCommand;
        private MvxSubscriptionToken _token;
        private IMvxCommand _closePlayerCommand;
        private MvxCommand _downloadCommand;
        private MvxCommand _toggleFavCommand;
        private bool _isVisible;
        /// <summary>
        /// Re-entry guard for DownloadExecute that also disables DownloadCommand; each early return
        /// clears it before leaving.
        /// </summary>
        private bool _isDownloadExecuting;
        private MvxCommand<ContentWrapper<MediaContent>> _playSelectedItemCommand;
        protected bool PlayingWithNoLicenseIsAllowed;

        /// <summary>
        /// Resolved from the container on every access instead of being stored.
        /// </summary>
        private ILicenseManager LicenseManager => Mvx.Resolve<ILicenseManager>();
        //..Constructor        
        public PlayerOwnerViewModel(IAudioService audioService, IDownloadManager downloadManager, IPeltetixDialogService dialogService, IDataService dataService)
        {
            DataService = dataService;
            AudioService = audioService;
            DownloadManager = downloadManager;
            DialogService = dialogService;
            // Keeping the token in a field keeps the subscription alive. Messages that arrive
            // while the view is hidden are ignored, and OnNavigationTo catches up by reading the
            // service directly.
            _token =Mvx.Resolve<IMvxMessenger>().Subscribe<CurrentTrackChangedMessage>(x =>
            {
                if (_isVisible)
                    CurrentTrack = Mvx.Resolve<IAudioService>().CurrentTrack;
            });

        }

        public MvxCommand<ContentWrapper<MediaContent>> PlaySelectedItemCommand
        {
            get
            {
                // Created once on first access; CanExecute is false while IsBusy is set.
                return _playSelectedItemCommand ??
                       (_playSelectedItemCommand =
                           new MvxCommand<ContentWrapper<MediaContent>>(PlaySelectedItemExecute,
                               CanPlaySelectedItemExecute));
            }
        }

        private bool CanPlaySelectedItemExecute(object arg) => !IsBusy;

        private async void PlaySelectedItemExecute(ContentWrapper<MediaContent> arg)
        {
            // Placeholder rows for progress and lost connection cannot be played.
            if (arg is ProgressModel||arg is NoConnectionModel)
                return;
            // Tapping the item that is already current does nothing.
            if (CurrentTrack?.ContentWrapper.Content.Id == arg.Content.Id)
                return;
            // The favourite state is loaded so the player's favourite button can toggle it.
            await arg.LoadAsync();
            // The track starts in the Loading state, and its scrim colour is the parent's
            // extracted colour with "#" added, so "1A2B3C" becomes "#1A2B3C".
            var track = new AudioTrack(arg)
            {
                DownloadStatus = DownloadStatus.Loading,
                CurrentState = AudioTrackState.Loading,
                ScrimColor = "#" + arg.Content.Parent.ExtractedColor
            };

            var seekValue = 0;
            // If the viewing history lookup fails for any reason, playback starts from position
            // zero.
            try
            {
                var vh = await DataService.GetViewingHistoryById(arg.Content.Id);
                seekValue = vh.SeenPosition;
            }
            catch (Exception e)
            {
                seekValue = 0;
            }

            // The resume prompt appears only for a positive saved position. Any answer other than
            // the positive one restarts playback from zero.
            if (seekValue > 0)
            {
                var response = await DialogService.ShowConfirmDialog($"ادامه پخش", $"آیا پخش مورد انتخاب شده ادامه یابد ؟", new ConfirmConfig(){PositiveText = "تایید", NegativeText = "پخش از ابتدا"});
                if (response.SelectedAction!=Peltetix.Plugins.Dialogs.Core.Enums.DialogActions.Positive)
                {                    
                    seekValue = 0;
                }
            }


            await PlayAudioTrackAsync(track, seekValue);
        }

        public AudioTrack CurrentTrack
        {
            get { return _currentTrack; }
            // Raises the change notification on every assignment, including an unchanged value.
            set
            {
                _currentTrack = value;
                RaisePropertyChanged(() => CurrentTrack);
            }
        }

        public IMvxCommand ClosePlayerCommand
        {
            get
            {
                return _closePlayerCommand ??
                       (_closePlayerCommand = new MvxCommand(ClosePlayerExecute, CanClosePlayerExecute));
            }
        }

        private bool CanClosePlayerExecute()
        {
            return true;
        }

        private void ClosePlayerExecute()
        {
            AudioService.Stop();
        }

        public IMvxCommand RewindCommand
        {
            get { return _rewindCommand ?? (_rewindCommand = new MvxCommand(() => { AudioService.Rewind(); })); }
        }

        public MvxCommand ToggleFavCommand
        {
            get
            {
                return _toggleFavCommand ??
                       (_toggleFavCommand = new MvxCommand(ToggleFavExecute, CanToggleFavExecute));
            }
        }


        public MvxCommand DownloadCommand
        {
            get
            {
                return _downloadCommand ??
                       (_downloadCommand = new MvxCommand(DownloadExecute, CanDownloadExecute));
            }
        }

        /// <summary>
        /// Disabled while the track is loading or a download run is in progress. With no current
        /// track the status comparison gives true, so the command stays enabled and DownloadExecute
        /// checks for the null itself.
        /// </summary>
        private bool CanDownloadExecute() => CurrentTrack?.DownloadStatus != DownloadStatus.Loading &&
                                             !_isDownloadExecuting;

        /// <summary>
        /// True once the trial has expired; DownloadExecute checks it only for unpurchased
        /// licenses.
        /// </summary>
        private bool CheckLimit() => LicenseManager.IsTrialExpired;

        private bool CanToggleFavExecute()
        {
            return true;
        }

        private void ToggleFavExecute()
        {
        }

        private async void DownloadExecute()
        {
            if (_isDownloadExecuting)
                return;
            _isDownloadExecuting = true;
            // An unpurchased app with an expired trial clears the flag first, waits 200 ms, then
            // shows the upgrade alert.
            if (!LicenseManager.IsPurchased() && CheckLimit())
            {
                _isDownloadExecuting = false;
                await Task.Delay(200);
                await ShowNotPurchasedAlert();
                return;
            }
            else
            {
                // Only a Denied status leads to the explanation dialog and a new request. Any
                // other status continues straight to the download.
                var result = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (result == PermissionStatus.Denied)
                {                    
                    var response = await DialogService.ShowConfirmDialog(InfoResource.PermissionTitle,InfoResource.PermissionMessage,new ConfirmConfig{PositiveText = Strings.PositiveText,NegativeText = Strings.NegativeText});

                    if (response.SelectedAction == Peltetix.Plugins.Dialogs.Core.Enums.DialogActions.Negative)
                    {
                        _isDownloadExecuting = false;
                        return;
                    }

                    // The request result is read for the storage entry, and anything other than
                    // Granted ends the run.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    if (results[Permission.Storage] != PermissionStatus.Granted)
                    {
                        _isDownloadExecuting = false;
                        return;
                    }
                }

            }

            // Reads CurrentTrack after all awaits, so it uses whichever track is current when the
            // permission steps finish; with none left there is nothing to download.
            if (CurrentTrack != null)
            {
                var request = new DownloadRequest(CurrentTrack.ContentWrapper, DownloadType.Audio);
                await DownloadManager.EnqueueAsync(request);
            }
            _isDownloadExecuting = false;
        }


        public IMvxCommand PlayPauseCommand
        {
            get { return _playPauseCommand ?? (_playPauseCommand = new MvxCommand(() => { AudioService.TogglePlay(); })); }
        }

        public IMvxCommand ForwardCommand
        {
            get { return _forwardCommand ?? (_forwardCommand = new MvxCommand(() => { AudioService.Forward(); })); }
        }

        public IReactiveDerivedList<ContentWrapper<MediaContent>> Contents { get; set; }

        private async Task ShowNotPurchasedAlert()
        {
            // The alert explains the free-version limits on plays and downloads; choosing the
            // positive action opens the billing screen.
            var response = await DialogService.ShowConfirmDialog("محدودیت در نسخه رایگان", "جهت \u200Dرفع محدودیت تعداد دفعات پخش و دانلود در نسخه رایگان، برنامه را به نسخه کامل ارتقاء دهید.", new ConfirmConfig { PositiveText = "ارتقاء به نسخه کامل", NegativeText = "انصراف" });

            if (response.SelectedAction == Peltetix.Plugins.Dialogs.Core.Enums.DialogActions.Positive)
                ShowViewModel<BillingViewModel>();
        }


        protected async Task PlayAudioTrackAsync(AudioTrack track,int initialSeekValue)
        {
            // This repeats the same-content guard so that calls from derived classes are covered
            // too.
            if (CurrentTrack?.ContentWrapper.Content.Id == track.ContentWrapper.Content.Id)
                return;
            // The old token is cancelled and disposed, and a fresh source is created before the
            // new play starts. That way the earlier PlayNewAsync call sees its token cancelled.
            CurrentPlayingCts.Cancel();
            CurrentPlayingCts?.Dispose();
            CurrentPlayingCts = new CancellationTokenSource();
            var res = await AudioService.PlayNewAsync(track, CurrentPlayingCts.Token,initialSeekValue);
            // Only the "NoLicense" result is acted on, with a 200 ms pause before the upgrade
            // alert. Any other result string is ignored.
            if (res == "NoLicense")
            {
                await Task.Delay(200);
                await ShowNotPurchasedAlert();
            }
        }
        public override void OnNavigationTo()
        {
            base.OnNavigationTo();

            // Visibility is set before the current track is read, so track-change messages that
            // arrive afterwards are applied.
            _isVisible = true;
            CurrentTrack = AudioService.CurrentTrack;
        }

        public override void OnNavigationFrom()
        {
            base.OnNavigationFrom();
            // Clearing the track on exit, together with the visibility flag, makes track-change
            // messages be ignored until the view returns.
            CurrentTrack = null;
            _isVisible = false;
        }
    }
}
