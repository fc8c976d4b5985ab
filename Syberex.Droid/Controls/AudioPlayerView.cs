/*
 * Shows a bottom player bar that mirrors one AudioTrack: its title, parent name, duration,
 * position, progress, play state, download state and circular photo, over a background tinted from
 * the track's scrim colour. Setting AudioTrack unsubscribes from the old track and replaces the
 * CancellationTokenSource. It then slides the bar in for a first track, updates it in place when
 * switching tracks, or slides it out for null. After that, the track's PropertyChanged events are
 * routed to the matching setter. Child views are looked up in OnFinishInflate, so inflation must
 * finish before a track is set. A one-time layout pass collapses the bar when no track has opened
 * it.
 */
using Android.Animation;
using Android.App;
using DownloadStatus = Syberex.DataAccess.Models.DownloadStatus;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform;
using System;
using Android.Content;
using Android.Util;
using Java.Lang;
using MvvmCross.Droid.Shared.Attributes;
using Syberex.Core.PModels;
using Syberex.DataAccess.Models;
using Syberex.Droid.Brimelor;
using Syberex.Droid.Utils;
using Syberex.Droid.Views;
using Exception = System.Exception;
using Math = System.Math;
using String = System.String;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.Graphics;
using Android;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Torrorex.DataAccess.Models;

namespace Syberex.Droid.Controls
{
    /// <summary>
    /// Registers the Java class name so that layout XML can refer to this view.
    /// </summary>
    [Register("syberex.droid.controls.AudioPlayerView")]
    public class AudioPlayerView : RelativeLayout, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Milliseconds for the slide in and out, and for the delay before foreground colours
        /// return to their defaults.
        /// </summary>
        private const int AnimDuration = 250;

        private TextView _titleText;
        private TextView _subTitleText;
        /// <summary>
        /// Decided once in Init; when false, show and hide switch visibility without animating.
        /// </summary>
        private bool _canAnimate;
        /// <summary>
        /// The colour string currently applied; null or empty means none. The scrim setters compare
        /// against it to choose between an instant change and a reveal animation.
        /// </summary>
        private string _scrimColor;
        private RevealView _revealBackground;
        private int _progress;
        private ProgressBar _progressBar;
        private MediaButton _playButton;
        private AudioTrack _audioTrack;
        private TextView _duratinTextView;
        private DownloadImageButton _downloadButton;
        private TextView _currentPositionText;
        private MediaButton _rewindButton;
        private MediaButton _forwardButton;
        /// <summary>
        /// Replaced on every track change; its token lets pending show and hide callbacks detect
        /// that they have been superseded.
        /// </summary>
        private CancellationTokenSource _newTrackCts = new CancellationTokenSource();
        private FavButton _favButton;
        /// <summary>
        /// Set when a track opens the bar and cleared when hiding starts; OnGlobalLayout reads it.
        /// </summary>
        private bool _isOpen;
        private CircleImageView _photoView;

        public AudioPlayerView(Context context) : base(context) {
            Init();
        }

        public AudioPlayerView(Context context, IAttributeSet attrs) : base(context, attrs) {
            Init();
        }

        public AudioPlayerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {
            Init();
        }

        public AudioPlayerView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) {
            Init();
        }

        public AudioTrack AudioTrack {
            get { return _audioTrack; }
            set {
                // Setting the same track reference again changes nothing.
                if(value == _audioTrack) return;

                if(_audioTrack != null)
                    _audioTrack.PropertyChanged -= _audioTrack_PropertyChanged;

                // Cancelling the previous token stops an earlier show or hide end action from
                // completing its task, and its continuation from running, after a newer track has
                // been set.
                if(_newTrackCts != null) _newTrackCts.Cancel();
                _newTrackCts = new CancellationTokenSource();
                var token = _newTrackCts.Token;
                // Scrim and photo are cleared only if no newer track arrived during the hide, so a
                // quick null-then-track sequence keeps the new track's values.
                if(value == null) {
                    _audioTrack = null;
                    // HideAsync parses _scrimColor for the parent background, so it must still
                    // hold the old colour here.
                    HideAsync(_canAnimate, token)
                        .GetAwaiter()
                        .OnCompleted(() => {
                            if(token.IsCancellationRequested) return;
                            _scrimColor = string.Empty;
                            _photoView.ImageName = string.Empty;
                        });
                    return;
                }

                if(_audioTrack != null)       //Open with switch
                {
                    // Both branches open the bar; they differ only in whether the slide-in
                    // animation is skipped.
                    _isOpen = true;

                    SetNewTrack(value, true);
                }
                else {
                    _isOpen = true;
                    SetNewTrack(value, false);
                }
            }
        }

        /// <summary>
        /// Fills every child view from the track and subscribes to its changes. For a first track,
        /// it waits for the slide-in before setting the position and photo; when switching, it sets
        /// them at once because the bar is already visible.
        /// </summary>
        private void SetNewTrack(AudioTrack newTrack, bool @switch) {
            _audioTrack = newTrack;
            _audioTrack.PropertyChanged += _audioTrack_PropertyChanged;

            SetTitle(newTrack.ContentWrapper.Content.Title);
            SetSubTitle(newTrack.ContentWrapper.Content.Parent.Name);
            SetDuration(newTrack.ContentWrapper.Content.Duration);
            OnTrackStateChanged(newTrack.CurrentState);
            SetDownloadSatus(newTrack.DownloadStatus);
            SetRealDuratioin(newTrack.DurationInMilliSec);
            // Lightens the track colour and formats it as hex; Substring(2) drops the alpha
            // digits. For example, 0xFFA0B0C0 gives "ffa0b0c0", then "a0b0c0", then "#a0b0c0".
            SetScrimColor("#" + Integer.ToHexString((int)ColorHelper.ToLighter(Color.ParseColor(newTrack.ScrimColor))).Substring(2));

            // The token is captured now, so a later track change cancels this continuation.
            var token = _newTrackCts.Token;
            if(!@switch)
                ShowAsync(_canAnimate, token)
                    .GetAwaiter()
                    .OnCompleted(() => {
                        if(token.IsCancellationRequested) return;
                        SetCurrentPosition(newTrack.CurrentPosition, newTrack.CurrentState);
                        SetPhoto(newTrack.ContentWrapper.Content.PhotoName);
                    });
            else {
                SetCurrentPosition(newTrack.CurrentPosition, newTrack.CurrentState);
                SetPhoto(newTrack.ContentWrapper.Content.PhotoName);
            }
        }

        private void _audioTrack_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only these four properties update the bar; every other property name is ignored.
            switch(e.PropertyName) {
                case nameof(AudioTrack.DownloadStatus):
                    SetDownloadSatus(_audioTrack.DownloadStatus);
                    break;
                case nameof(AudioTrack.CurrentPosition):
                    SetCurrentPosition(_audioTrack.CurrentPosition, _audioTrack.CurrentState);
                    break;
                case nameof(AudioTrack.CurrentState):
                    OnTrackStateChanged(_audioTrack.CurrentState);
                    break;
                case nameof(AudioTrack.DurationInMilliSec):
                    SetRealDuratioin(_audioTrack.DurationInMilliSec);
                    break;
                default:
                    break;
            }
        }

        private void SetTitle(String title) {
            _titleText.Text = title;
        }

        private void SetSubTitle(String subTitle) {
            _subTitleText.Text = subTitle;
        }

        private void SetDuration(String duration) {
            _duratinTextView.Text = duration;
        }

        private void SetDownloadSatus(DownloadStatus status) {
            _downloadButton.DownloadStatus = status;
        }

        private void SetCurrentPosition(int position, AudioTrackState state) {
            var elapsed = TimeSpan.FromMilliseconds(position);
            // Shows hours only when they are non-zero; for example, 3725000 ms reads "01:02:05"
            // and 125000 ms reads "02:05".
            _currentPositionText.Text = elapsed.Hours > 0 ? elapsed.ToString(@"hh\:mm\:ss") : elapsed.ToString(@"mm\:ss");

            // Loading makes the bar indeterminate; any other state switches it back only if it was
            // indeterminate.
            if(state == AudioTrackState.Loading)
                _progressBar.Indeterminate = true;
            else if(_progressBar.Indeterminate) _progressBar.Indeterminate = false;                

            // Progress and Max are both in milliseconds, so the position maps directly onto the
            // bar.
            _progressBar.Progress = position;
        }

        private void OnTrackStateChanged(AudioTrackState state) {
            // Shows the pause icon while playing and the play icon in every other state.
            _playButton.SetImageResource(state == AudioTrackState.Playing ? Resource.Drawable.pull_2_pause : Resource.Drawable.speaker_1_play);

            // Play, rewind and forward are disabled only while the track is loading.
            var notPreparing = state != AudioTrackState.Loading;
            _playButton.IsEnabled = notPreparing;
            _rewindButton.IsEnabled = notPreparing;
            _forwardButton.IsEnabled = notPreparing;
        }

        private void SetRealDuratioin(int value) {
            _progressBar.Max = value;
        }

        private void SetPhoto(String photoName) {
            _photoView.ImageName = $"madahan/thumb/{photoName}";
        }

        /// <summary>
        /// Handles three cases. An empty colour cancels any running reveal; a first colour after
        /// none applies instantly; a change between two colours uses the reveal animation.
        /// </summary>
        private void SetScrimColor(string color) {
            if (color == _scrimColor)
                return;

            if (string.IsNullOrEmpty(color)) {
                _scrimColor = color;
                _revealBackground.CancelIfIsRunning();
            }
            else if (string.IsNullOrEmpty(_scrimColor)) {
                _scrimColor = color;
                ApplyScrimColor(color, false);
            }
            else {
                _scrimColor = color;
                ApplyScrimColor(color, true);
            }
        }

        public int Progress {
            get { return _progress; }
            set {
                if(value == _progress)
                    return;

                _progress = value;
                SetProgress(value);
            }
        }

        public string ScrimColor {
            get { return _scrimColor; }
            set {
                if(value == _scrimColor)
                    return;

                // Unlike SetScrimColor, clearing here leaves the background as it is and, after
                // AnimDuration, resets the text and button tint to their default colours.
                if(String.IsNullOrEmpty(value)) {
                    _scrimColor = value;

                    System.Threading.Tasks.Task.Delay(AnimDuration).GetAwaiter().OnCompleted(() =>
                    {
                        ChangeForegroundColor(Color.White, true);
                    });
                }
                else if (string.IsNullOrEmpty(_scrimColor)) {
                    _scrimColor = value;
                    ApplyScrimColor(value, false);
                }
                else {
                    _scrimColor = value;
                    ApplyScrimColor(value, true);
                }
            }
        }

        /// <summary>
        /// Returns a task that completes when the slide-in ends, or is cancelled if the token was
        /// cancelled by then.
        /// </summary>
        private Task ShowAsync(bool animate, CancellationToken token) {
            var taskCompletionSource = new TaskCompletionSource<object>();
            // Returning early when already visible and in place means the completion callbacks
            // still run, but nothing is animated; a bar still sliding out slides back in.
            if(Visibility == ViewStates.Visible && TranslationY == 0) return Task.FromResult(0);
            _isOpen = true;

            if(animate) {
                ((View)Parent).Background = new ColorDrawable(ColorHelper.ToDarker(Color.ParseColor(_scrimColor)));
                // The bar starts one full height below its resting place.
                TranslationY = Height;
                Visibility = ViewStates.Visible;

                ViewCompat.Animate(this)
                    .WithLayer()
                    .SetDuration(AnimDuration)
                    .SetInterpolator(new AccelerateInterpolator())
                    .TranslationY(0)
                    .WithEndAction(new Java.Lang.Runnable(() => {
                        if(token.IsCancellationRequested) {
                            taskCompletionSource.SetCanceled();
                            return;
                        }

                        ((View)Parent).Background = null;
                        taskCompletionSource.SetResult(null);
                    }));


            }
            else {
                if(token.IsCancellationRequested) {
                    taskCompletionSource.SetCanceled();
                    return taskCompletionSource.Task;
                }
                Visibility = ViewStates.Visible;
                taskCompletionSource.SetResult(null);
            }

            return taskCompletionSource.Task;
        }

        private Task HideAsync(bool withAnim, CancellationToken token) {
            // A bar that is not Visible needs no hide, and a completed task is returned.
            if (Visibility != ViewStates.Visible) return Task.FromResult(0);

            var taskCompletionSource = new TaskCompletionSource<object>();
            // Cleared before the animation starts, so the bar counts as closed while it slides
            // out.
            _isOpen = false;

            if (withAnim) {
                ((View) Parent).Background = new ColorDrawable(ColorHelper.ToDarker(Color.ParseColor(_scrimColor)));

                ViewCompat.Animate(this)
                    .WithLayer()
                    .SetDuration(AnimDuration)
                    .SetInterpolator(new DecelerateInterpolator())
                    .TranslationY(Height)
                    .WithEndAction(new Java.Lang.Runnable(() => {
                        if (token.IsCancellationRequested) {
                            taskCompletionSource.SetCanceled();
                            return;
                        }

                        ((View) Parent).Background = null;
                        // Gone at the end of the slide, so the bar stops taking layout space.
                        Visibility = ViewStates.Gone;
                        taskCompletionSource.SetResult(null);
                    }));
            }
            else {
                if (token.IsCancellationRequested) {
                    taskCompletionSource.SetCanceled();
                    return taskCompletionSource.Task;
                }

                Visibility = ViewStates.Gone;
                return Task.FromResult(0);
            }

            return taskCompletionSource.Task;
        }

        protected override void OnFinishInflate() {
            base.OnFinishInflate();

            _revealBackground = FindViewById<RevealView>(Resource.Id.apv_reveal);
            _titleText = FindViewById<TextView>(Resource.Id.apv_title_txt);
            // Selecting the title lets a marquee ellipsize scroll, if the layout sets one.
            _titleText.Selected = true;
            _subTitleText = FindViewById<TextView>(Resource.Id.apv_sub_title_txt);
            _duratinTextView = FindViewById<TextView>(Resource.Id.apv_duration_txt);
            _progressBar = FindViewById<ProgressBar>(Resource.Id.apv_progress);
            // Before Lollipop, the progress drawable is tinted white with a SrcIn filter.
            if(Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                _progressBar.ProgressDrawable.SetColorFilter(Context.Resources.GetColor(Resource.Color.white), PorterDuff.Mode.SrcIn);
            _currentPositionText = FindViewById<TextView>(Resource.Id.apv_current_position_txt);
            _playButton = FindViewById<MediaButton>(Resource.Id.apv_play_btn);
            _rewindButton = FindViewById<MediaButton>(Resource.Id.apv_rewind_btn);
            _forwardButton = FindViewById<MediaButton>(Resource.Id.apv_fast_forward_btn);
            _photoView = FindViewById<CircleImageView>(Resource.Id.apv_photo_view);
            _downloadButton = FindViewById<DownloadImageButton>(Resource.Id.apv_download_btn);
        }

        private void Init() {

            // The top activity is checked once at construction; a missing activity leaves
            // animation off.
            var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>()?.Activity;
            if(activity is MadahActivity)
                _canAnimate = true;

            ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        /// <summary>
        /// Without animation, it cancels any reveal and sets this view's own background. With
        /// animation, it sizes the reveal view to match this view, grows the colour over it, and
        /// afterwards copies the colour to the own background and hides the reveal view; before
        /// Lollipop, RevealView.Show does the reveal.
        /// </summary>
        private void ApplyScrimColor(string color, bool anim) {
            if(!anim) {
                _revealBackground.CancelIfIsRunning();
                Background = new ColorDrawable(Color.ParseColor(color));
            }
            else {
                _revealBackground.LayoutParameters.Width = Width;
                _revealBackground.LayoutParameters.Height = Height;
                if(Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop) {
                    _revealBackground.Background = new ColorDrawable(Color.ParseColor(color));
                    // The circle grows from the centre, from radius 0 to half the width; for a
                    // 1080 by 200 bar that means centre (540, 100) and a final radius of 540.
                    var revealAnimation = ViewAnimationUtils.CreateCircularReveal(_revealBackground, Width / 2, Height / 2, 0, Width / 2f);
                    revealAnimation.AnimationEnd += (s, e) => {
                        Background = new ColorDrawable(Color.ParseColor(color));
                        _revealBackground.Visibility = ViewStates.Invisible;
                    };
                    revealAnimation.SetDuration(200).Start();
                    _revealBackground.Visibility = ViewStates.Visible;
                }
                else
                    _revealBackground.Show(Width / 2f, Color.ParseColor(color), this);
            }

            // Foreground colours change at once, even while the background is still revealing.
            ChangeForegroundColor(Color.ParseColor(color), false);
        }

        private void ChangeForegroundColor(Color color, bool @default) {
            if(@default) {
                _titleText.SetTextColor(Resources.GetColor(Resource.Color.white));
                _subTitleText.SetTextColor(Resources.GetColor(Resource.Color.LegalGray));
                TintPlayBtnBackground(Resources.GetColor(Resource.Color.white_75));
            }
            else {
                var swatch = new Palette.Swatch(color, 1);
                _titleText.SetTextColor(new Color(swatch.BodyTextColor));
                _subTitleText.SetTextColor(new Color(swatch.TitleTextColor));
                TintPlayBtnBackground((ColorHelper.ToDarker(color)));
            }
        }

        private void TintPlayBtnBackground(Color color) {
            // SrcIn replaces the drawable's colours with the tint while keeping its shape.
            _playButton.Background.SetColorFilter(color, PorterDuff.Mode.SrcIn);
        }

        private void SetProgress(int value) {
            _progressBar.Progress = value;
        }

        public void OnGlobalLayout() {
            // Removing the listener makes this run once, after the first layout.
            ViewTreeObserver.RemoveOnGlobalLayoutListener(this);

            if(!_isOpen)
                Visibility = ViewStates.Gone;
        }
    }
}
