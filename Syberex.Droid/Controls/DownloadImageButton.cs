/*
 * Shows an ImageButton with one drawable per DownloadStatus, each tinted with a fixed colour
 * through a SrcIn filter; Loading clears the image. On Lollipop and later, an AnimationDrawable
 * picked for a status is started if it is not already running.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Syberex.DataAccess.Models;

namespace Syberex.Droid.Controls
{
    [Register("syberex.droid.controls.DownloadImageButton")]
    public class DownloadImageButton : ImageButton
    {
        private DownloadStatus _downloadStatus;
        /// <summary>
        /// Used by the runtime when wrapping an existing Java instance; it does not call Init.
        /// </summary>
        public DownloadImageButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {
        }

        public DownloadImageButton(Context context) : base(context) {
            Init();
        }

        public DownloadImageButton(Context context, IAttributeSet attrs) : base(context, attrs) {
            Init();
        }

        public DownloadImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {
            Init();
        }

        public DownloadStatus DownloadStatus {
            get { return _downloadStatus; }
            set
            {
                // There is no equality check, so every assignment reloads the drawable from
                // resources.
                _downloadStatus = value;
                ChangeImage(value);
            }
        }

        private void ChangeImage(DownloadStatus stat)
        {
            // A status not listed here leaves the current image unchanged.
            switch (stat)
            {
                case DownloadStatus.Completed:
                    SetImageWithTint(Context.Resources.GetDrawable(Resource.Drawable.arrow_1), Color.Green);
                    break;
                case DownloadStatus.Failed:
                    SetImageWithTint(Context.Resources.GetDrawable(Resource.Drawable.repeat), Color.Red);
                    break;
                case DownloadStatus.Loading:
                    // Clearing the image leaves only the button's background showing while
                    // loading.
                    SetImageDrawable(null);
                    break;
                case DownloadStatus.NotDownloaded:
                    SetImageWithTint(Context.Resources.GetDrawable(Resource.Drawable.material_arrow_thin_down), Color.LightGray);
                    break;
                case DownloadStatus.Paused:
                    SetImageWithTint(Context.Resources.GetDrawable(Resource.Drawable.paused_arrow), Color.Green);
                    break;
                case DownloadStatus.Pending:
                    SetImageWithTint(Context.Resources.GetDrawable(Resource.Drawable.material_pausing_1), Color.Green);
                    break;
                case DownloadStatus.Running:
                    SetImageWithTint(Context.Resources.GetDrawable(Resource.Drawable.pull_2_pause), Color.LightGreen);
                    break;
            }
        }
        private void SetImageWithTint(Drawable drawable, Color color)
        {
            // A missing drawable clears the image instead of tinting.
            if (drawable == null)
            {
                SetImageDrawable(null);
                return;
            }

            // Transparent means no tint; each caller here passes an opaque colour.
            if (color != Color.Transparent)
                drawable.SetColorFilter(color, PorterDuff.Mode.SrcIn);
            SetImageDrawable(drawable);
            // Pattern matching limits the start call to animated drawables that are idle, and only
            // on Lollipop and later.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop
                && drawable is AnimationDrawable animation
                && !animation.IsRunning)
                animation.Start();
        }
        private void Init()
        {
            

        }
    }
}
