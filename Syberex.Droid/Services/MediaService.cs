/*
 * Plays audio as an Android started service that is controlled by intents. A start intent with an
 * "AudioTrack" bundle loads that track, and intents carrying one of the action strings play,
 * pause, resume, stop or seek. Loading creates a MediaPlayer that prepares asynchronously. When
 * prepared, it seeks to the requested offset, starts, runs a 300 ms timer that copies the position
 * into the shared audio service's current track, and refreshes a media notification whose buttons
 * send intents back here. Audio focus changes pause, resume or duck playback, and Stop clears the
 * shared track and ends the service.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using MvvmCross.Droid.Views;
using Android.Net;
using Android.Net.Wifi;
using Syberex.Core.ViewModels;
using Syberex.Core.PModels;
using Syberex.Core.Services;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using Syberex.Core.Messages;
using MvvmCross.Plugins.Messenger;
using Syberex.Droid.Helpers;

namespace Syberex.Droid.Services
{
    /// <summary>
    /// The Service attribute makes the build list this class in the Android manifest, which Android
    /// needs before the class can be started by intent.
    /// </summary>
    [Service]
    public class MediaService : Service, AudioManager.IOnAudioFocusChangeListener
    {
        /// <summary>
        /// The track being played. Every start intent that carries a bundle replaces it, and the
        /// notification content and the data source URLs are read from it.
        /// </summary>
        private Syberex.Core.PModels.AudioTrack _track;
        /// <summary>
        /// Started in the Prepared handler, and stopped on track switch, Stop and OnDestroy.
        /// </summary>
        private Timer _positonTimer;
        /// <summary>
        /// Both services are resolved from the MvvmCross container on each access, not cached.
        /// </summary>
        private IAudioService _audioService => Mvx.Resolve<IAudioService>();
        private IMvxMessenger _messenger => Mvx.Resolve<IMvxMessenger>();
        private MediaPlayer _player;
        private AudioManager audioManager;
        private WifiManager wifiManager;
        private WifiManager.WifiLock wifiLock;
        /// <summary>
        /// Set by GetAudioFocus and cleared on a permanent focus loss. Play and SwitchTrack only
        /// request focus while this is false.
        /// </summary>
        private bool _hasAudioFocue;
        /// <summary>
        /// True only when a transient focus loss paused a player that was playing, so regaining
        /// focus resumes only playback that this service itself paused.
        /// </summary>
        private bool _transientPaused;
        /// <summary>
        /// StartForeground and every Notify call share this one id, so each update replaces the
        /// same notification instead of adding another.
        /// </summary>
        const int NotificationId = 1;
        private string _curretColor;

        /// <summary>
        /// True from the start of IntializePlayer until the player raises Prepared.
        /// </summary>
        private bool _isAudioLoading;
        /// <summary>
        /// Set once StartForeground has run, so later player setups only refresh the notification.
        /// </summary>
        private bool _isForeground;

        /// <summary>
        /// These actions are handled by OnStartCommand, and GenerateAction attaches them to the
        /// notification buttons.
        /// </summary>
        public const string ActionPlay = "net.selneto.syberex.action.PLAY";
        public const string ActionPause = "net.selneto.syberex.action.PAUSE";
        public const string ActionStop = "net.selneto.syberex.action.STOP";
        public const string ActionResume = "net.selneto.syberex.action.RESUME";
        public const string ActionForward = "net.selneto.syberex.action.FORWARD";
        public const string ActionRewind = "net.selneto.syberex.action.REWIND";

        /// <summary>
        /// Intent extra holding the start position in milliseconds. When the extra is absent, the
        /// position is 0.
        /// </summary>
        public const string PlaingIntialOffsetExtraKey = "PlaingIntialOffset";

        public override void OnCreate()
        {
            base.OnCreate();
            audioManager = (AudioManager) GetSystemService(AudioService);
            wifiManager = (WifiManager) GetSystemService(WifiService);
            // The Elapsed handler runs on a System.Timers pool thread, not on the Android main
            // thread.
            _positonTimer = new Timer(300);
            _positonTimer.Elapsed += (s, e) =>
            {
                SetCurrentTrackPosition(_player.CurrentPosition);
            };
        }

        public override IBinder OnBind(Intent intent)
        {
            // Returning null means nothing can bind, so the service is driven only by started
            // intents.
            return null;
        }

        [Obsolete]
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // A restart after the system killed the service brings no intent, and nothing to do.
            var bundle = intent?.GetBundleExtra("AudioTrack");
            if (bundle != null)
            {
                var offset = intent.GetIntExtra(PlaingIntialOffsetExtraKey, 0);
                // With a track already loaded, SwitchTrack releases the old player and builds a
                // new one. The first track goes through Play, which also takes the Wi-Fi lock.
                if (_track != null)
                {
                    _track = bundle.ToAudioTrack();
                    SwitchTrack(offset);
                }
                else
                {
                    _track = bundle.ToAudioTrack();
                    Play(false, offset);
                }
                _curretColor = _track.ScrimColor;
                // Sticky asks Android to recreate the service after it has been killed, calling
                // OnStartCommand again with a null intent.
                return StartCommandResult.Sticky;
            }

            // Without a track bundle, the intent is a control command, such as a notification
            // button tap. A null or unknown action matches no case and does nothing.
            switch (intent?.Action)
            {
                case ActionPlay:
                    Play(false, 0);
                    break;
                case ActionStop:
                    Stop();
                    break;
                case ActionPause:
                    Pause();
                    break;
                case ActionResume:
                    Resume();
                    break;
                case ActionForward:
                    // 20000 ms gives a 20 second skip in each direction.
                    Forward(20000);
                    break;
                case ActionRewind:
                    Rewind(20000);
                    break;
            }
            return StartCommandResult.Sticky;
        }

        private void Forward(int offset)
        {
            if (_player == null)
                return;
            // Clamps at the end. At 50,000 ms in a 60,000 ms track, 50,000 + 20,000 exceeds the
            // duration, so the seek goes to 60,000.
            var goTo = _player.CurrentPosition + offset <= _player.Duration ? offset + _player.CurrentPosition : _player.Duration;
            _player.SeekTo(goTo);
        }

        private void Rewind(int offset)
        {
            if (_player == null)
                return;
            // Clamps at zero. At 15,000 ms, a 20,000 ms rewind seeks to 0 rather than -5,000.
            var goTo = _player.CurrentPosition - offset >= 0 ? _player.CurrentPosition - offset : 0;
            _player.SeekTo(goTo);
        }

        private void Resume()
        {
            // Shows the pause button with its actions active.
            ShowNotificaton(false,true);
            _player.Start();
            if (Mvx.Resolve<IAudioService>() != null && Mvx.Resolve<IAudioService>().CurrentTrack != null)
                Mvx.Resolve<IAudioService>().CurrentTrack.CurrentState = AudioTrackState.Playing;
        }

        private void SwitchTrack(int startingOffset)
        {
            // If focus is refused, the switch is abandoned before the old player is touched.
            if (!_hasAudioFocue && !GetAudioFocus())
                return;
            if (_player != null)
            {
                // The timer is stopped first so its handler does not read the position of a player
                // that is being released.
                _positonTimer.Stop();
                _player.Release();
                _player = null;
            }
            // While the new track loads, the notification shows the pause button with inactive
            // buttons.
            ShowNotificaton(false, false);
            IntializePlayer(Android.Net.Uri.Parse(_track.ContentWrapper.Content.Url), startingOffset);
        }

        private bool GetAudioFocus()
        {

            try
            {
                // Requests lasting focus on the music stream with this service as the listener, so
                // later changes arrive in OnAudioFocusChange.
                var focus = audioManager.RequestAudioFocus(this, Stream.Music, AudioFocus.Gain);
                if (focus != AudioFocusRequest.Granted)
                {
                    Console.WriteLine("Could not get audio focus");
                    _hasAudioFocue = false;
                    return false;
                }
                _hasAudioFocue = true;
                return true;
            }
            catch (Exception ex)
            {
                // An exception from the request counts as a refusal and leaves the focus flag
                // unchanged.
                return false;
            }
        }

        private void Play(bool @switch, int startingOffset)
        {
            if (!_hasAudioFocue && !GetAudioFocus())
                return;
            IntializePlayer(Android.Net.Uri.Parse(_track.ContentWrapper.Content.Url), startingOffset);
            AquireWifiLock();
        }

        private void StartForeground()
        {
            _isForeground = true;
            var notification = GenerateNotificaton(false, false);

            // Uses the same id as the later Notify calls, so those calls update the notification
            // the foreground service shows.
            StartForeground(NotificationId, notification);
        }

        /// <summary>
        /// play picks the middle button: true shows play (resume) and false shows pause. When
        /// areActoionEnabled is false, every button gets a null action.
        /// </summary>
        private void ShowNotificaton(bool play, bool areActoionEnabled)
        {
            var notification = GenerateNotificaton(play, areActoionEnabled);
            var notificationMan = (NotificationManager) GetSystemService(NotificationService);
            notificationMan.Notify(NotificationId, notification);
        }

        private Notification GenerateNotificaton(bool play, bool areActionsEnabled)
        {
            // Tapping the notification body opens the content's view model screen. The parent id,
            // scrim colour and a from-notification flag are passed in an MvvmCross bundle.
            MvxViewModelRequest request = new MvxViewModelRequest<MadahViewModel>(new MvxBundle(new MadahViewModel.NavObject { MadahId = _track.ContentWrapper.Content.ParentId, ExtractedColor=_track.ScrimColor,CalledFromNotification=true }.ToSimplePropertyDictionary()), null, null);

            var requestTranslator = Mvx.Resolve<IMvxAndroidViewModelRequestTranslator>();
            var intent = requestTranslator.GetIntentFor(request);

            // UpdateCurrent with a fixed request code keeps a single pending intent whose extras
            // are refreshed on every rebuild.
            var pendingIntent = PendingIntent.GetActivity(ApplicationContext, NotificationId, intent, PendingIntentFlags.UpdateCurrent);
            var notificaton = new NotificationCompat.Builder(ApplicationContext);
            var assets = ApplicationContext.Assets;
            var desity = ApplicationContext.Resources.DisplayMetrics.Density;
            var icon = assets.Open($"madahan/thumb/{_track.ContentWrapper.Content.PhotoName}.jpg");

            notificaton.SetContentTitle(_track.ContentWrapper.Content.Title)
                .SetContentText(_track.ContentWrapper.Content.MadahName)
                .SetContentIntent(pendingIntent)
                .SetVisibility(NotificationCompat.VisibilityPublic)
                .SetColor(ContextCompat.GetColor(this, Resource.Color.primaryRed))
                .SetWhen(0)
                .SetPriority(NotificationCompat.PriorityMax)
                .SetAutoCancel(true)
                .SetLargeIcon(Bitmap.CreateScaledBitmap(BitmapFactory.DecodeStream(icon), (int)(48 * desity + 16 * desity), (int)(48 * desity + 16 * desity), false))
                .SetSmallIcon(Resource.Drawable.ic_notif);
            // The asset stream is only needed until the bitmap has been decoded.
            icon.Dispose();
            
                
            notificaton.SetOngoing(true);
            // Layout direction exists only from API 17 (JellyBeanMr1), so earlier versions always
            // add the buttons in left-to-right order.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
            {
                // In right-to-left layouts the buttons are added in reverse order: forward, play
                // or pause, then rewind.
                if (MainApplication.InitialLayoutDirection == global::Android.Views.LayoutDirection.Rtl)
                {
                    notificaton.AddAction(GenerateAction(Resource.Drawable.notif_forward, string.Empty, areActionsEnabled ? ActionForward : null));
                    if (play)
                        notificaton.AddAction(GenerateAction(Resource.Drawable.ic_media_play, string.Empty, areActionsEnabled ? ActionResume : null));
                    else
                        notificaton.AddAction(GenerateAction(Resource.Drawable.ic_media_pause, string.Empty, areActionsEnabled ? ActionPause : null));
                    notificaton.AddAction(GenerateAction(Resource.Drawable.notif_rewind, string.Empty, areActionsEnabled ? ActionRewind : null));
                }
                else
                {
                    notificaton.AddAction(GenerateAction(Resource.Drawable.notif_rewind, string.Empty, areActionsEnabled ? ActionRewind : null));
                    if (play)
                        notificaton.AddAction(GenerateAction(Resource.Drawable.ic_media_play, string.Empty, areActionsEnabled ? ActionResume : null));
                    else
                    notificaton.AddAction(GenerateAction(Resource.Drawable.ic_media_pause, string.Empty, areActionsEnabled ? ActionPause : null));
                    notificaton.AddAction(GenerateAction(Resource.Drawable.notif_forward, string.Empty, areActionsEnabled ? ActionForward : null));
                }
            }
            else
            {
                notificaton.AddAction(GenerateAction(Resource.Drawable.notif_rewind, string.Empty, areActionsEnabled ? ActionRewind : null));
                if (play)
                    notificaton.AddAction(GenerateAction(Resource.Drawable.ic_media_play, string.Empty, areActionsEnabled ? ActionResume : null));
                else
                    notificaton.AddAction(GenerateAction(Resource.Drawable.ic_media_pause, string.Empty, areActionsEnabled ? ActionPause : null));
                notificaton.AddAction(GenerateAction(Resource.Drawable.notif_forward, string.Empty, areActionsEnabled ? ActionForward : null));
            }

                var mediaStyle = new Android.Support.V7.App.NotificationCompat.MediaStyle(notificaton);
            // new int[1] holds the single index 0, so the compact view shows only the first action
            // added. That is rewind in left-to-right order and forward in right-to-left order.
            mediaStyle.SetShowActionsInCompactView(new int[1]);

            notificaton.SetStyle(mediaStyle);
            return notificaton.Build();
        }

        private NotificationCompat.Action GenerateAction(int icon, string title, string intentAction)
        {
            // An explicit intent back to this service. With a null action, OnStartCommand matches
            // no case, so a disabled button does nothing.
            Intent intent = new Intent(ApplicationContext, typeof(MediaService));
            intent.SetAction(intentAction);
            // Intents that differ in action are distinct pending intents even though they share
            // request code 0. CancelCurrent cancels a matching earlier one and creates it again.
            var pendingIntent = PendingIntent.GetService(ApplicationContext, 0, intent, PendingIntentFlags.CancelCurrent);
            return new NotificationCompat.Action.Builder(icon, title, pendingIntent).Build();
        }

        private void Pause()
        {
            if (_player == null)
                return;

            // Only a playing player is paused, but the Paused state and the play button are
            // applied either way.
            if (_player.IsPlaying)
                _player.Pause();
            if (Mvx.Resolve<IAudioService>() != null && Mvx.Resolve<IAudioService>().CurrentTrack != null)
                Mvx.Resolve<IAudioService>().CurrentTrack.CurrentState = AudioTrackState.Paused;
            ShowNotificaton(true, true);
        }

        private void Stop()
        {
            if (_player != null)
            {
                if (_player.IsPlaying)
                    _player.Stop();
            }
            _positonTimer.Stop();
            // Clearing the shared track also stops SetCurrentTrackPosition from writing positions.
            if (_audioService?.CurrentTrack != null)
                _audioService.CurrentTrack = null;
            ReleaseWifiLock();
            // StopSelf ends the service, and OnDestroy then releases the player and abandons
            // focus.
            StopSelf();
        }

        private void AquireWifiLock()
        {
            // A Full Wi-Fi lock keeps Wi-Fi up while the screen is off during streaming. The lock
            // is created once and reused until it is released.
            if (wifiLock == null)
                wifiLock = wifiManager.CreateWifiLock(WifiMode.Full, "xamarin_wifi_lock");
            wifiLock.Acquire();
        }

        private void ReleaseWifiLock()
        {
            if (wifiLock == null)
                return;
            wifiLock.Release();
            // Nulling the field makes the next AquireWifiLock create a new lock.
            wifiLock = null;
        }


        public override void OnDestroy()
        {
            // Failures here are swallowed so that the timer and player cleanup below still runs.
            try
            {
                ReleaseWifiLock();
                audioManager.AbandonAudioFocus(this);
            }
            catch (Exception)
            {

            }
            _positonTimer.Stop();
            if (_player != null)
            {
                _player.Release();
                _player = null;
            }
            _positonTimer.Dispose();
            _positonTimer = null;
            base.OnDestroy();
        }

        /// <summary>
        /// async void returns to its caller at the awaited data source load. Outcomes come back
        /// only through the Prepared, Completion and Error handlers.
        /// </summary>
        private async void IntializePlayer(Android.Net.Uri path , int startingOffset)
        {
            _isAudioLoading = true;
            if (!_isForeground)
                StartForeground();
            else
                ShowNotificaton(false, false);
            if (_audioService?.CurrentTrack != null)
                _audioService.CurrentTrack.CurrentState = AudioTrackState.Loading;
            // A new player is created on every call, and SwitchTrack releases the previous one
            // before calling this.
            _player = new MediaPlayer();
            _player.SetAudioStreamType(Stream.Music);
            // A partial wake lock keeps the CPU running during playback while the screen is off.
            _player.SetWakeMode(ApplicationContext, WakeLockFlags.Partial);
            _player.Prepared += (sender, args) =>
            {
                _isAudioLoading = false;
                if (_audioService?.CurrentTrack != null)
                {
                    _audioService.CurrentTrack.CurrentState = AudioTrackState.Playing;
                    _audioService.CurrentTrack.DurationInMilliSec = _player.Duration;

                }
                // The offset is applied only after preparation, when seeking is possible. An
                // offset of 0 starts from the beginning.
                if (startingOffset > 0)
                    _player.SeekTo(startingOffset);
                _player.Start();
                _positonTimer.Start();
                ShowNotificaton(false, true);
                // If the app is not purchased, each start adds to the trial usage count and is
                // reported with a "Trial" license. If it is purchased, the report carries a null
                // license.
                if (_audioService?.CurrentTrack != null)
                {
                    var currentTrack = _audioService.CurrentTrack;
                    string license = null;
                    if (!Syberex.Core.Helpers.LicenseHelper.IsAppPurchased)
                    {
                        Mvx.Resolve<InAppBilling.Core.Abstracts.ILicenseManager>()?.IncreaseTrialUsageCountAsync();
                        license = "Trial";
                    }
                    Mvx.Resolve<global::Torrorex.Shared.Api.Services.Contracts.ITorrorexReportingRestService>()?.TryRegisterAction(global::Torrorex.Shared.Enums.UserActions.VisitContent_Audio, license, currentTrack.ContentWrapper.Content.Id, currentTrack.ContentWrapper.Content.ParentId);
                }
            };
            // A track that plays to its end stops the whole service.
            _player.Completion += (sender, args) =>
            {
                Stop();
            };
            _player.Error += (sender, args) =>
            {
                OnError(args.What.ToString());
            };
            try
            {
                // The track's PlayOnline flag chooses between the content URL and the offline URL.
                await _player.SetDataSourceAsync(ApplicationContext, Android.Net.Uri.Parse(_track.PlayOnline ? _track.ContentWrapper.Content.Url : _track.OfflineUrl));
            }
            catch (Exception ex)
            {
                // On failure PrepareAsync is skipped, so Prepared never fires and the notification
                // stays in its loading form.
                OnError(ex.ToLongString());
                return;
            }
            // Returns immediately, and playback begins in the Prepared handler.
            _player.PrepareAsync();
        }

        private void OnError(string what)
        {
            Mvx.TaggedTrace("Brimelor","Error in MediaService : ",what);
            // Subscribers to AudioServiceErrorMessage hear about the failure, and the service
            // keeps running.
            _messenger.Publish(new AudioServiceErrorMessage(this));
        }

        public void OnAudioFocusChange(AudioFocus focusChange)
        {
            switch (focusChange)
            {
                case AudioFocus.Gain:
                    if (_player != null)
                    {
                        // Resumes only playback that a transient loss paused, never playback the
                        // user paused.
                        if (_transientPaused)
                        {
                            _transientPaused = false;
                            Resume();
                            _positonTimer.Start();
                        }
                    }
                    if (_player != null)
                    {
                        if (_player.IsPlaying)
                        {
                            // Restores full volume after ducking dropped it to 10%.
                            _player.SetVolume(1.0f, 1.0f);
                        }
                    }
                    break;
                case AudioFocus.LossTransient:
                    //We have lost focus for a short time, but likely to resume so pause
                    if (_player == null) return;
                    if (_player.IsPlaying)
                    {
                        _transientPaused = true;
                        // Pause also marks the track Paused and shows the play button; on
                        // regaining focus Resume marks it Playing and shows the pause button.
                        Pause();
                    }
                    break;
                case AudioFocus.Loss:
                    // Another app has taken the focus for good: playback pauses, and the focus is
                    // asked for again before the next track.
                    _hasAudioFocue = false;
                    Pause();
                    break;
                case AudioFocus.LossTransientCanDuck:
                    //We have lost focus but should till play at a muted 10% level
                    if (_player != null)
                    {
                        if (_player.IsPlaying)
                        {
                            _player.SetVolume(0.1f, 0.1f);
                        }
                    }
                    break;
            }
        }

        private void SetCurrentTrackPosition(int position)
        {
            // Positions are written only while the shared current track is the same content as
            // this service's track. This keeps ticks from this player out of a different track
            // that was selected elsewhere.
            if (_audioService?.CurrentTrack != null && (_audioService.CurrentTrack.ContentWrapper.Content.Id == _track.ContentWrapper.Content.Id))
            {
                _audioService.CurrentTrack.CurrentPosition = position;
            }
        }
    }
}
