/*
 * An Android preference row that takes its layout from the merge_preference_selectable resource,
 * which it reports through GetResourceId. When disabled, it fades itself to 40% opacity.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Peltetix.Droid.Persian.Controls.Preferences
{
    /// <summary>
    /// Register gives the Java callable wrapper this Java class name, so Android code and layouts
    /// can refer to the type by it.
    /// </summary>
    [Register("peltetix.droid.persian.controls.Preferences.SelectablePreference")]
    public class SelectablePreference : LinearPreferenceBase

    {
        #region Constructor
        /// <summary>
        /// The runtime uses this constructor when it wraps an existing Java instance in a managed
        /// object.
        /// </summary>
        public SelectablePreference(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public SelectablePreference(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public SelectablePreference(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public SelectablePreference(Context context)
            : base(context)
        {
        }
        #endregion

        #region Properties

        public override bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                // The base state is updated first, and then the view's opacity is set to match it:
                // 1 when enabled, 0.4 when disabled.
                base.Enabled = value;
                if (value)
                    Alpha = 1;
                else
                    Alpha = 0.4f;
            }
        }

        #endregion


        #region Method

        protected override int GetResourceId()
        {
            return Resource.Layout.merge_preference_selectable;
        }


        #endregion
    }
}
