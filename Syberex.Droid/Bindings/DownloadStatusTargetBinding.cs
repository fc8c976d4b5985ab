/*
 * Binds a DownloadStatus value to a ViewGroup's background color. Completed, Running, Failed and
 * Paused each get a fixed tint, and any other status leaves the background white.
 */
using Android.Graphics;
using Android.Views;
using MvvmCross.Binding.Droid.Target;
using System;
using Syberex.DataAccess.Models;

namespace Syberex.Droid.Bindings
{
    public class DownloadStatusTargetBinding
      : MvxAndroidTargetBinding
    {
        public DownloadStatusTargetBinding(object target)
            : base(target)
        {
        }

        #region Overrides of MvxAndroidTargetBinding

        public override Type TargetType => typeof(DownloadStatus);

        protected override void SetValueImpl(object target, object value)
        {
            var view = target as ViewGroup;
            // Targets that are not a ViewGroup are ignored, leaving their background unchanged.
            if (view == null)
            {
                return;
            }

            // White is the fallback for statuses without their own case. The color is set on every
            // value change, so a view never keeps the previous status color.
            var color = Android.Graphics.Color.White;

            switch ((DownloadStatus)value)
            {
                case DownloadStatus.Completed:
                    color = Android.Graphics.Color.ParseColor("#c5ffc5");
                    break;
                case DownloadStatus.Running:
                    color = Android.Graphics.Color.ParseColor("#d2f8fe");
                    break;
                case DownloadStatus.Failed:
                    color = Android.Graphics.Color.ParseColor("#ffc5c5");
                    break;
                case DownloadStatus.Paused:
                    color = Android.Graphics.Color.ParseColor("#faffa2");
                    break;
                default:
                    break;
            }
            view.SetBackgroundColor(color);
        }

        #endregion
    }
}
