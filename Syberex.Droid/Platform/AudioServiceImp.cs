/*
 * Implements the Android side of the audio service by turning play, pause, resume, stop, forward
 * and rewind requests into action intents sent to MediaService with StartService. Before a new
 * track plays, PlayNewAsync fetches its download status. If the track is downloaded and its local
 * file exists, it plays from the file. If the status says downloaded but the file is missing, the
 * user is asked whether to download it again. Online playback also requires a purchase or an
 * unexpired trial, and a working connection. Two messenger subscriptions created in the
 * constructor report audio errors to the base class and refresh the current track's download
 * status whenever a download status changes.
 */
using Android.Content;
using System.Threading;
using System.Threading.Tasks;
using Syberex.Core.Services;
using MvvmCross.Plugins.Sqlite;
using System.IO;
using Syberex.Common;
using Torrorex.Shared.Api.Helpers;
using MvvmCross.Plugins.Messenger;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using MvvmCross.Platform;
using Syberex.Core.Messages;
using Syberex.Droid.Services;
using Syberex.Core.PModels;
using Syberex.Droid.Helpers;
using MvvmCross.Platform.Droid;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Peltetix.Plugins.Dialogs.Core.Configs;
using Syberex.Core.Helpers;

namespace Syberex.Droid.Platform
{
    public class AudioServiceImp : AudioServiceBase
    {
        private readonly IDownloadManager _downloadManager;
        /// <summary>
        /// Kept in fields because the MvvmCross messenger subscribes weakly by default and drops a
        /// subscription once its token is collected.
        /// </summary>
        MvxSubscriptionToken _errorToken;
        MvxSubscriptionToken _statusToken;

        public AudioServiceImp(IPeltetixDialogService dialogService, IDownloadManager downloadManager) : base(dialogService)
        {
            _downloadManager = downloadManager;

            // Uses the _messenger property, which resolves the messenger from the service locator
            // on each access; the subscription forwards every audio error message to OnError.
            _errorToken = _messenger.Subscribe<AudioServiceErrorMessage>(x =>
            {
                OnError();
            });

            _statusToken = Mvx.Resolve<IMvxMessenger>().Subscribe<DownloadStatusChangedMessage>(async x =>
            {
                await UpdateDownloadStatus();
            });
        }

        /// <summary>
        /// Both properties resolve from the Mvx service locator on every access instead of caching
        /// the result.
        /// </summary>
        Android.Content.Context _context => Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext;
        IMvxMessenger _messenger => Mvx.Resolve<IMvxMessenger>();

        /// <summary>
        /// Runs on each DownloadStatusChangedMessage and does nothing when no track is current.
        /// </summary>
        async Task UpdateDownloadStatus()
        {
            if (CurrentTrack != null)
            {
                CurrentTrack.DownloadStatus = await Mvx.Resolve<IDownloadManager>().GetDownloadStatusAsync(CurrentTrack.MadahiId);
            }
        }

        /// <summary>
        /// CurrentTrack is set before the status lookup so that other callers see the new track
        /// immediately.
        /// </summary>
        public async override Task<string> PlayNewAsync(AudioTrack track, CancellationToken token)
        {
            var noLicense = false;
            if (CurrentTrack == null)
            {
                CurrentTrack = track;
                // Only for the first track: after a 500 ms wait the token is checked, so a request
                // cancelled within that time returns "cancelled" without looking up the status.
                await Task.Delay(500);
                if (token.IsCancellationRequested)
                {
                    return "cancelled";
                }
            }
            else
            {
                CurrentTrack = track;
            }
            // The continuation runs on the caller's synchronization context, so the dialogs and
            // StartService calls below run there; the token is checked again because the lookup
            // may finish after cancellation.
            await _downloadManager.GetDownloadStatusAsync(track.MadahiId).ContinueWith(async t =>
            {
                if (!token.IsCancellationRequested)
                {
                    CurrentTrack.DownloadStatus = t.Result;

                    if (CurrentTrack.DownloadStatus == Syberex.DataAccess.Models.DownloadStatus.Downloaded)
                    {
                        // A missing file leaves PlayOnline unchanged, so playback still follows
                        // the online path below.
                        if (File.Exists(FileHelper.GetLocalFileFullPath(track.MadahiId.ToString())))
                        {
                            track.PlayOnline = false;
                        }
                        else
                        {
                            // A positive answer calls RedownloadAsync and a negative one calls
                            // CancelOrRemoveDownloadAsync; any other result changes nothing.
                            await Mvx.Resolve<IPeltetixDialogService>().ShowConfirmDialog("دانلود مجدد", "مورد انتخاب شده قبلا دانلود شده است. ولی فایل آن موجود نیست، آیا تمایل دارید مجددا دانلود شود؟", new ConfirmConfig { NegativeText = "خیر", PositiveText = "بله" }).ContinueWith(async T =>
                            {
                                if (T.Result.SelectedAction == DialogActions.Positive)
                                {
                                    await _downloadManager.RedownloadAsync(track.MadahiId);
                                }
                                else if (T.Result.SelectedAction == DialogActions.Negative)
                                {
                                    await _downloadManager.CancelOrRemoveDownloadAsync(track.MadahiId);
                                }
                            });
                        }
                    }

                    if (!token.IsCancellationRequested)
                    {
                        if (track.PlayOnline)
                        {
                            // Online playback needs either a purchased app or a trial that has not
                            // expired; otherwise the track is cleared and MediaService is told to
                            // stop.
                            if (!LicenseHelper.IsAppPurchased && LicenseHelper.IsTrialExpired)
                            {
                                noLicense = true;
                                CurrentTrack = null;
                                var intent1 = new Intent(_context, typeof(MediaService));
                                intent1.SetAction("net.selneto.syberex.action.STOP");
                                _context.StartService(intent1);
                            }
                            else if (!Torrorex.Shared.Api.Helpers.ConnectionHelper.IsConnected())
                            {
                                // Clears the track, waits 300 ms and checks the token again, so a
                                // superseded request shows no dialog; otherwise it shows the
                                // connection message and then stops MediaService.
                                CurrentTrack = null;
                                await Task.Delay(300);
                                if (token.IsCancellationRequested)
                                    return;

                                // show connection error
                                await Mvx.Resolve<Peltetix.Plugins.Dialogs.Core.Contracts.IPeltetixDialogService>().ShowMessageDialog("خطا در برقراری ارتباط", "لطفا از وجود اتصال اینترنت اطمینان حاصل نمائید.", "تایید");

                                var intent = new Intent(_context, typeof(MediaService));
                                intent.SetAction("net.selneto.syberex.action.STOP");
                                _context.StartService(intent);
                            }
                            else
                            {
                                var intent = new Intent(_context, typeof(MediaService));
                                // The track is packed into a Bundle under the "AudioTrack" extra
                                // for MediaService to read with the PLAY action.
                                var bundle = BundleHelper.ToBundle(track);
                                intent.PutExtra("AudioTrack", bundle);
                                intent.SetAction("net.selneto.syberex.action.PLAY");
                                _context.StartService(intent);
                            }
                        }
                        else
                        {
                            var intent = new Intent(_context, typeof(MediaService));
                            var bundle = BundleHelper.ToBundle(track);
                            intent.PutExtra("AudioTrack", bundle);
                            intent.SetAction("net.selneto.syberex.action.PLAY");
                            _context.StartService(intent);
                        }
                    }

                }
            }, TaskScheduler.FromCurrentSynchronizationContext());

            // noLicense is set only in the license branch of the continuation; when it is true
            // here the method returns "NoLicense", otherwise an empty string.
            return noLicense ? "NoLicense" : string.Empty;
        }

        public override void TogglePlay()
        {
            var intent = new Intent(_context, typeof(MediaService));
            // Playing sends PAUSE and Paused sends RESUME.
            if (CurrentTrack.CurrentState == AudioTrackState.Playing)
            {
                intent.SetAction("net.selneto.syberex.action.PAUSE");
            }
            else if (CurrentTrack.CurrentState == AudioTrackState.Paused)
            {
                intent.SetAction("net.selneto.syberex.action.RESUME");
            }
            _context.StartService(intent);
        }

        public override void Stop()
        {
            var intent = new Intent(_context, typeof(MediaService));
            intent.SetAction("net.selneto.syberex.action.STOP");
            _context.StartService(intent);
        }


        public override void Forward()
        {
            var intent = new Intent(_context, typeof(MediaService));
            intent.SetAction("net.selneto.syberex.action.FORWARD");
            _context.StartService(intent);
        }

        public override void Rewind()
        {
            var intent = new Intent(_context, typeof(MediaService));
            intent.SetAction("net.selneto.syberex.action.REWIND");
            _context.StartService(intent);
        }
    }

}
