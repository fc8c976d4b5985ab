/*
 * Wraps a ProgressBar so that CurrentPosition also decides the mode: zero or a negative value
 * makes the bar indeterminate with progress 0, and a positive value makes it determinate with that
 * progress. InditerminateMode sets the mode directly. Both properties write the same backing
 * field, so the last write wins, and each setter ignores values equal to the current one.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Syberex.Droid.Controls
{
    [Register("syberex.droid.controls.AudioProgressBar")]
    public class AudioProgressBar : ProgressBar
    {
        private int _currentPosition;
        private bool _inditerminateMode;

        /// <summary>
        /// Used by the runtime when wrapping an existing Java instance.
        /// </summary>
        public AudioProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public AudioProgressBar(Context context) : base(context) { }

        public AudioProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public AudioProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public AudioProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public bool InditerminateMode {
            get { return _inditerminateMode; }
            set {
                if(value == _inditerminateMode) return;

                _inditerminateMode = value;
                SetInditerminateMode(value);
            }
        }

        private void SetInditerminateMode(bool value) {
            Indeterminate = value;
        }

        public int CurrentPosition {
            get { return _currentPosition; }
            set {
                if(value == _currentPosition) return;

                _currentPosition = value;
                SetPosition(value);
            }
        }

        private void SetPosition(int value) {
            if(value <= 0) {
                // The field is written alongside the property, so InditerminateMode reports the
                // mode chosen by the position.
                Indeterminate = _inditerminateMode = true;
                Progress = 0;
            }
            else {
                Indeterminate = _inditerminateMode = false;
                Progress = value;
            }
        }
    }
}
