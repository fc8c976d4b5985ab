/*
 * Displays a drawable chosen by its resource name as a string rather than by numeric id. Setting
 * ImageResourceId resolves the name to an id at runtime and shows that image. On Android versions
 * before Lollipop, the image is then tinted with the theme's control colour. Any exception during
 * this is logged rather than thrown.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using System;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform;

namespace Peltetix.Cross.Droid.Controls
{
    [Register("peltetix.cross.droid.controls.IcImageView")]
    public class IcImageView : ImageView
    {

        string _imageResourceId;

        /// <summary>
        /// The runtime calls this when it wraps an existing Java instance.
        /// </summary>
        public IcImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }
        public IcImageView(Context context) : base(context)
        {
        }

        public IcImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public IcImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public IcImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public string ImageResourceId
        {
            get
            {
                return _imageResourceId;
            }
            set
            {
                // Null, empty or unchanged names are ignored, so a repeated value does not reload
                // the image and the property cannot clear it.
                if (value != _imageResourceId && !string.IsNullOrEmpty(value))
                {
                    _imageResourceId = value;
                    SetBindedResId(value);
                }
            }
        }

        void SetBindedResId(string resName)
        {
            try
            {
                // Searches this app's drawable resources by name; an unknown name yields 0.
                int resID = Context.Resources.GetIdentifier(resName, "drawable", Context.PackageName);
                SetImageResource(resID);

                // Older versions get the theme's colorControlNormal applied by hand; SrcIn keeps
                // the drawable's shape but replaces its colour.
                if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
                {
                    TypedValue typedValue = new TypedValue();
                    Context.Theme.ResolveAttribute(Android.Resource.Attribute.ColorControlNormal, typedValue, true);
                    // The filter is applied only when the attribute resolved to a colour integer.
                    if (typedValue.Type >= DataType.FirstColorInt && typedValue.Type <= DataType.LastColorInt)
                    {
                        Drawable.SetColorFilter(new Color(typedValue.Data), PorterDuff.Mode.SrcIn);
                    }
                    else
                    {
                        Context.Resources.GetDrawable(typedValue.ResourceId);
                    }
                }
            }
            catch (Exception ex)
            {
                Mvx.TaggedError("Peltetix", "resName : {0}, exception:{1}", resName, ex.ToLongString());
            }
        }
    }
}
