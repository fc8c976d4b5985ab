/*
 * Shows a floating action button that displays either a bell icon or a score drawn as centred
 * white text, and can slide off and back onto the bottom of the screen. Setting Score to a
 * positive value plays a one-shot tick animation. After a fixed delay, a ValueAnimator counts the
 * drawn number up from 1. Each step redraws the button, and reaching the target publishes an
 * MvvmCross message and re-enables clicks. The first global layout pass records the button's
 * height, which Hide uses as its slide distance, and applies a hidden state that was set before
 * layout. Clicks run FabCommand when it allows execution.
 */
using System;
using System.Windows.Input;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using Syberex.Core.Torrorex;
using Peltetix.Droid.Persian.Helpers;
namespace Syberex.Droid.Controls
{
    public class AddScoreFab : FloatingActionButton, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private int _score;
        private Paint _textPaint;
        /// <summary>
        /// True from the moment a new positive score starts animating until the count-up reaches
        /// its target; the click handler ignores clicks while it is set.
        /// </summary>
        private bool _isAnimating;
        private bool _isVisible;
        /// <summary>
        /// Height captured in OnGlobalLayout; it is zero before then, so a Hide at that point would
        /// slide the button only by its bottom margin.
        /// </summary>
        private int _fabHeight;
        /// <summary>
        /// Set once the first layout pass has run; IsVisible uses it to defer hiding until the
        /// height is known.
        /// </summary>
        private bool _afterGlobalLayout;
        /// <summary>
        /// Kept in a field so that a newer score can cancel a count-up that is still running.
        /// </summary>
        private ValueAnimator _scoreAnimator;

        private ICommand _fabCommand;

        public AddScoreFab(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {
            Init();
        }

        public AddScoreFab(Context context, IAttributeSet attrs) : base(context, attrs) {
            Init();
        }

        public AddScoreFab(Context context) : base(context) {
            Init();
        }

        protected override void OnAttachedToWindow() {
            base.OnAttachedToWindow();
        }

        public bool IsVisible {
            get { return _isVisible; }
            set {
                // Hiding waits for the first layout pass, because the slide-out distance depends
                // on the height measured in OnGlobalLayout; before that, OnGlobalLayout applies
                // the stored state instead.
                _isVisible = value;
                if (!_afterGlobalLayout && !value) return;
                
                // Showing needs no measured height, so it runs at once even before layout.
                if (value)
                    Show(true);
                else Hide(true);
            }
        }
        public ICommand FabCommand {
            get { return _fabCommand; }
            set { _fabCommand = value; }
        }
        public int Score {
            get { return _score; }
            set {
                // Setting the same score again replays nothing.
                if (value == _score)
                    return;

                _isAnimating = true;
                // A zero or negative score swaps in the bell image at once; OnDraw draws no text
                // for these values.
                if (value <= 0) {
                    _score = value;
                    SetImageDrawable(Context.Resources.GetDrawable(Resource.Drawable.sign_bell_simple));
                    _isAnimating = false;
                }
                else {
                    var animationDrawable = (AnimationDrawable) Context.Resources.GetDrawable(Resource.Drawable.add_score_fab_tick_anim_small);
                    // Prevent the AnimationDrawable from looping infinity
                    animationDrawable.OneShot = true;
                    SetImageDrawable(animationDrawable);
                    animationDrawable.Start();

                    // After 790 ms the tick drawable is removed and the count-up starts in this
                    // continuation.
                    System.Threading.Tasks.Task.Delay(790).GetAwaiter().OnCompleted(() => {
                        // A count-up for an earlier score stops, so only the newest one runs.
                        _scoreAnimator?.Cancel();
                        SetImageDrawable(null);
                        // Counting starts at 1, so for a value of 5 the text shows 1, 2, 3, 4, 5.
                        _scoreAnimator = ValueAnimator.OfInt(1, value);
                        _scoreAnimator.Update += (s, e) => {
                            // The backing field is overwritten on every step, so the Score getter
                            // returns intermediate values until the count-up finishes.
                            _score = (int)e.Animation.AnimatedValue;
                            Invalidate();

                            // The message and the click unlock fire only on the step that reaches
                            // the target; for a value of 1, the first update already matches.
                            if (_score == value) {
                                Mvx.Resolve<IMvxMessenger>().Publish(new TorrorexScoreAnimEndedMessage(this));
                                _isAnimating = false;
                            }
                        };
                        _scoreAnimator.SetInterpolator(new DecelerateInterpolator());
                        // Duration grows by 40 ms per point; for example, a score of 25 counts up
                        // over 1000 ms.
                        _scoreAnimator.SetDuration(40 * value);
                        _scoreAnimator.Start();
                    });
                }
            }
        }

        private void Init() {
            Click += AddScoreFab_Click;

            _textPaint = new Paint(PaintFlags.AntiAlias);
            _textPaint.SetTypeface(DroidFontHelper.GetDefaultTypeFace());
            _textPaint.Color = Color.White;
            _textPaint.TextSize = Context.Resources.GetDimensionPixelOffset(Resource.Dimension.add_score_fab_txt_size);

            // Registers for the single layout callback that OnGlobalLayout then removes.
            ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        private void AddScoreFab_Click(object sender, System.EventArgs e) {
            // A missing command, a running score animation, or CanExecute returning false each
            // make the click do nothing.
            if (FabCommand == null || _isAnimating || !FabCommand.CanExecute(null))
                return;

            FabCommand.Execute(null);
        }

        public void Hide(bool animate) {
            // An already invisible button is left alone, so repeated Hide calls do not restart the
            // slide.
            if (Visibility == ViewStates.Invisible) return;
            if (animate == false) {
                // The offset is the button height plus its bottom margin, which puts it just past
                // the parent's bottom edge; the cast requires MarginLayoutParams.
                TranslationY = _fabHeight + ((ViewGroup.MarginLayoutParams) LayoutParameters).BottomMargin;
                Visibility = ViewStates.Invisible;
                return;
            }

            ViewCompat.Animate(this)
                .SetDuration(200)
                .SetInterpolator(new AccelerateInterpolator())
                .TranslationY(_fabHeight + ((ViewGroup.MarginLayoutParams)LayoutParameters).BottomMargin)
                .WithEndAction(new Java.Lang.Runnable(()=> {
                    // The button becomes Invisible only once the slide ends, so it stays drawn
                    // while it moves.
                    Visibility = ViewStates.Invisible;
                }))
                .WithLayer()
                .Start();
        }

        public void Show(bool animate) {
            // A button still sliding out is visible but not in place, so it slides back.
            if (Visibility == ViewStates.Visible && TranslationY == 0) return;

            // The button is made visible before the slide, so the slide-in can be seen.
            Visibility = ViewStates.Visible;
            if (animate == false) {
                TranslationY = 0;
                return;
            }

            ViewCompat.Animate(this)
                .SetDuration(200)
                .SetInterpolator(new DecelerateInterpolator())
                .TranslationY(0)
                .WithLayer()
                .Start();
        }

        protected override void OnDraw(Canvas canvas) {
            base.OnDraw(canvas);
            if (_score <= 0) return;

            var textWidth = _textPaint.MeasureText(_score.ToString());

            var width = MeasuredWidth - PaddingLeft - PaddingRight;
            var height = MeasuredHeight - PaddingTop - PaddingBottom;

            // Text is centred in the padded area; the y value shifts the baseline by half of
            // descent plus ascent. For example, with a height of 100, no padding, an ascent of -30
            // and a descent of 8, y = 50 + 11 = 61.
            var x = width / 2 + PaddingLeft - textWidth / 2;
            var y = height / 2 + PaddingTop - (_textPaint.Descent() + _textPaint.Ascent()) / 2;

            canvas.DrawText(_score.ToString(), x, y, _textPaint);
        }

        public void OnGlobalLayout() {
            // Removing the listener makes this run once only.
            ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            _afterGlobalLayout = true;
            _fabHeight = Height;
            // Applies a hidden state that IsVisible stored before layout, without animating.
            if (!_isVisible)
                Hide(false);
        }
    }
}
