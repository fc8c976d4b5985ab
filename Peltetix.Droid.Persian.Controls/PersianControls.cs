/*
 * Draws text in the Persian typeface loaded from the app's assets. PTextView applies that typeface
 * in the constructors used for inflation from a layout and for creation in code. PToolbar keeps it
 * in TitleTypeface. The JNI-handle constructors wrap an existing Java object and set nothing.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Peltetix.Droid.Persian.Helpers
{
    /// <summary>
    /// Each call reads fonts/persian.ttf again and creates a new Typeface.
    /// </summary>
    public static class DroidFontHelper
    {
        /// <summary>The Persian typeface the app's texts are drawn in, from the app's assets.</summary>
        public static Typeface GetDefaultTypeFace() => Typeface.CreateFromAsset(Application.Context.Assets, "fonts/persian.ttf");
    }
}

namespace Peltetix.Droid.Persian.Controls
{
    using Peltetix.Droid.Persian.Helpers;

    /// <summary>A text view drawn in the Persian typeface.</summary>
    [Register("peltetix.droid.persian.controls.PTextView")]
    public class PTextView : TextView
    {
        public PTextView(Context context) : base(context) { SetTypeface(DroidFontHelper.GetDefaultTypeFace()); }
        public PTextView(Context context, IAttributeSet attrs) : base(context, attrs) { SetTypeface(DroidFontHelper.GetDefaultTypeFace()); }
        /// <summary>
        /// Wraps an existing Java view, which keeps whatever typeface it already has.
        /// </summary>
        public PTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    /// <summary>A toolbar whose title is drawn in the Persian typeface.</summary>
    [Register("peltetix.droid.persian.controls.PToolbar")]
    public class PToolbar : Android.Support.V7.Widget.Toolbar
    {
        /// <summary>
        /// TitleTypeface is get-only, so these two constructors are the only places that set it.
        /// </summary>
        public PToolbar(Context context) : base(context) { TitleTypeface = DroidFontHelper.GetDefaultTypeFace(); }
        public PToolbar(Context context, IAttributeSet attrs) : base(context, attrs) { TitleTypeface = DroidFontHelper.GetDefaultTypeFace(); }
        /// <summary>
        /// When a view is created this way, TitleTypeface stays null.
        /// </summary>
        public PToolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Typeface TitleTypeface { get; }
    }
}
