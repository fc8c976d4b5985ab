/*
 * An IcImageView under its own registered Java name, adding only constructors: one for inflation
 * from a layout's attributes, one for creation in code, and one that wraps an existing Java object
 * by its JNI handle.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Peltetix.Cross.Droid.Controls
{
    /// <summary>An IcImageView that layouts may name under its own name.</summary>
    [Register("peltetix.cross.droid.controls.IcExtendedImageView")]
    public class IcExtendedImageView : IcImageView
    {
        public IcExtendedImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public IcExtendedImageView(Context context) : base(context) { }
        public IcExtendedImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
