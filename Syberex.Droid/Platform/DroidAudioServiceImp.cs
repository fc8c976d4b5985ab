/*
 * Plays audio on Android by sending intents to a MediaService, after deciding whether a track
 * plays from a downloaded file or online. The shared state is CurrentTrack from the base class. It
 * is set at the start of PlayNewAsync and cleared by Stop and by the licence and connectivity
 * failures. PlayNewAsync works in a fixed order: it sets the current track, looks up the track's
 * download status, checks for the local file, checks licence and connectivity for online play, and
 * finally starts the service with the track packed as a bundle. Messenger subscriptions forward
 * audio errors to OnError and refresh the current track's download status whenever a download
 * changes.
 */
using System;
using System.Threading.Tasks;
using Syberex.Core.PModels;
using Syberex.Core.Services;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Android.Content;
using Android.OS;
using System.Threading;
using Syberex.DataAccess;
using Syberex.Droid.Helpers;
using Syberex.DataAccess.Models;
using Syberex.Droid.Services;
using MvvmCross.Platform;
using Syberex.Core.ViewModels;
using Syberex.Core.Helpers;
using Syberex.Common;
using Android.App;
using MvvmCross.Plugins.Messenger;
using Syberex.Core.Messages;
using Torrorex.Shared.Api.Helpers;
using MvvmCross.Droid.Shared.Caching;
using Peltetix.Plugins.Dialogs.Core.Configs;
using System.Net.Http;
using MvvmCross.Platform.Droid;
using MvvmCross.Droid.Shared.Presenter;
using MvvmCross.Core.ViewModels;

namespace Syberex.Droid.Platform
{
    /// <summary>
    /// Each command builds a fresh intent for MediaService and calls StartService. The service
    /// therefore gets commands in the order they are sent, and this class keeps no playback state
    /// beyond CurrentTrack.
    /// </summary>
    public class DroidAudioServiceImp : AudioServiceBase
    {
        readonly IDownloadManager _downloadManager;
        /// <summary>
        /// The tokens are held in fields because the MvvmCross messenger subscribes by weak
        /// reference by default. If a token is collected, its subscription ends.
        /// </summary>
        MvxSubscriptionToken _errorToken;
        MvxSubscriptionToken _statusToken;

        public DroidAudioServiceImp(IPeltetixDialogService dialogService, IDownloadManager downloadManager, IDataService dataService) : base(dialogService,dataService)
        {
            _downloadManager = downloadManager;

            _errorToken = _messenger.Subscribe<AudioServiceErrorMessage>(x =>
            {
                OnError();
            });

            // Each download status change triggers a refresh of the current track's status.
            _statusToken = Mvx.Resolve<IMvxMessenger>().Subscribe<DownloadStatusChangedMessage>(async x => await UpdateDownloadStatus());
        }

        IMvxMessenger _messenger
        {
            get
            {
                return Mvx.Resolve<IMvxMessenger>();
            }
        }
        Context _context 
        { 
            get {
                return Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;
            } 
        }

        /// <summary>
        /// Does nothing when no track is current. Otherwise it overwrites DownloadStatus with the
        /// value looked up by content id.
        /// </summary>
        async Task UpdateDownloadStatus()
        {
            if (CurrentTrack != null)
            {
                CurrentTrack.DownloadStatus = await Mvx.Resolve<IDownloadManager>().GetDownloadStatusAsync(CurrentTrack.ContentWrapper.Content.Id);
            }
        }

        /// <summary>
        /// InitialSeekValue is handed to the service as the starting offset of playback.
        /// </summary>
        public override async Task<string> PlayNewAsync(AudioTrack track, CancellationToken token, int InitialSeekValue = 0)
        {
            var noLicense = false;

            // The first play waits 500 ms and then honours cancellation. When a track is already
            // current, it is replaced immediately with no wait.
            if (CurrentTrack == null)
            {
                CurrentTrack = track;
                await Task.Delay(500);

                if (token.IsCancellationRequested) return "cancelled";
            }
            else
            {
                CurrentTrack = track;
            }

            // The continuation runs on the caller's synchronization context, so the dialogs and
            // StartService calls below happen on that context.
            await _downloadManager.GetDownloadStatusAsync(track.ContentWrapper.Content.Id).ContinueWith(async t =>
            {
                if (token.IsCancellationRequested) return;

                // The track this call plays is updated, not CurrentTrack, which a newer call or a
                // stop may have replaced in the meantime.
                track.DownloadStatus = t.Result;

                // A completed download whose file exists plays locally. If the file is missing, a
                // confirm dialog offers to download it again: Positive re-downloads, Negative
                // cancels or removes it, and PlayOnline keeps its existing value.
                if (track.DownloadStatus == Syberex.DataAccess.Models.DownloadStatus.Completed)
                {
                    if (System.IO.File.Exists(FileHelper.GetLocalFileFullPath(track.ContentWrapper.Content.Id.ToString())))
                    {
                        track.PlayOnline = false;
                    }
                    else
                    {
                        //show redownload dialog
                        await Mvx.Resolve<IPeltetixDialogService>().ShowConfirmDialog("دانلود مجدد", "مورد انتخاب شده قبلا دانلود شده است. ولی فایل آن موجود نیست، آیا تمایل دارید مجددا دانلود شود؟", new ConfirmConfig() { NegativeText="خیر",PositiveText="بله" }).ContinueWith(async response =>
                        {
                            if (response.Result.SelectedAction == Peltetix.Plugins.Dialogs.Core.Enums.DialogActions.Positive)
                            {
                               await _downloadManager.RedownloadAsync(track.ContentWrapper.Content.Id);
                            }
                            else if (response.Result.SelectedAction == Peltetix.Plugins.Dialogs.Core.Enums.DialogActions.Negative)
                            {
                                await _downloadManager.CancelOrRemoveDownloadAsync(track.ContentWrapper.Content.Id);
                            }
                        });
                    }
                }

                // Checked again because the dialog above may have taken time.
                if (token.IsCancellationRequested) return;

                if (track.PlayOnline)
                {
                    // Online play requires either a purchase or an unexpired trial. Otherwise the
                    // current track is cleared and the service is told to stop.
                    if (!LicenseHelper.IsAppPurchased && LicenseHelper.IsTrialExpired)
                    {
                        noLicense = true;
                        CurrentTrack = null;

                        Intent intent = new Intent(_context, typeof(MediaService));
                        intent.SetAction("net.selneto.syberex.action.STOP");
                        _context.StartService(intent);
                        return;
                    }
                    else if (!ConnectionHelper.IsConnected())
                    {
                        CurrentTrack = null;
                        await Task.Delay(300);


                        if (token.IsCancellationRequested) return;

                        await Mvx.Resolve<IPeltetixDialogService>().ShowMessageDialog("خطا در برقراری ارتباط", "لطفا از وجود اتصال اینترنت اطمینان حاصل نمائید.", "تایید");

                        Intent intent = new Intent(_context, typeof(MediaService));
                        intent.SetAction("net.selneto.syberex.action.STOP");
                        _context.StartService(intent);
                        return;
                    }                    
                }

                //now play it!
                var serviceIntent = new Intent(_context, typeof(MediaService));
                // The track travels to the service as a bundle under the "AudioTrack" extra key.
                var bundle = track.ToBundle();
                serviceIntent.PutExtra("AudioTrack", bundle);
                serviceIntent.PutExtra(MediaService.PlaingIntialOffsetExtraKey, InitialSeekValue);
                serviceIntent.SetAction(MediaService.ActionPlay);
                _context.StartService(serviceIntent);

            }, TaskScheduler.FromCurrentSynchronizationContext());

            // The value is read when the outer continuation task completes.
            return noLicense ? "NoLicense" : string.Empty;
        }

        public override void TogglePlay()
        {
            var intent = new Intent(_context, typeof(MediaService));

            // If the state is neither Playing nor Paused, the intent is still sent but carries no
            // action.
            if (CurrentTrack.CurrentState == AudioTrackState.Playing)
            {
                intent.SetAction(MediaService.ActionPause);
            }
            else if (CurrentTrack.CurrentState == AudioTrackState.Paused)
            {
                intent.SetAction(MediaService.ActionResume);
            }

            _context.StartService(intent);
        }

        public override void Stop()
        {
            Intent intent = new Intent(_context, typeof(MediaService));
            intent.SetAction(MediaService.ActionStop);
            // Cleared before the stop intent is sent, so code that reads CurrentTrack sees no
            // track as soon as Stop returns.
            CurrentTrack = null;
            _context.StartService(intent);
        }

        public override void Forward()
        {
            Intent intent = new Intent(_context, typeof(MediaService));
            // Forward and Rewind only send the action and leave CurrentTrack untouched.
            intent.SetAction(MediaService.ActionForward);
            _context.StartService(intent);
        }

        public override void Rewind()
        {
            Intent intent = new Intent(_context, typeof(MediaService));
            intent.SetAction(MediaService.ActionRewind);
            _context.StartService(intent);
        }
    }
}
