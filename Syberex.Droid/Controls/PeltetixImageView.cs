/*
 * Shows an ImageView whose height is kept at its width times an aspect ratio, 2/3 by default.
 * Glide loads a JPEG from the app's assets, named by ImageName, resized to the measured width
 * capped by GetMaxImageSize and optionally cropped to a circle. Loading waits for the first
 * measure pass because the size comes from MeasuredWidth, so a name set earlier is loaded from
 * OnMeasure. The view listens to its own Glide request and raises ImageLoaded when the resource is
 * ready. Subclasses change the circle crop, the ratio and the size cap through the virtual
 * members.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Model.Stream;
using Com.Bumptech.Glide.Load.Resource.Bitmap;
using Com.Bumptech.Glide.Request.Animation;
using Exception = Java.Lang.Exception;
using Color = Android.Graphics.Color;
using Android.Net;
using Syberex.Droid.Utils;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;

namespace Syberex.Droid.Controls
{
    [Register("syberex.droid.controls.PeltetixImageView")]
	public class PeltetixImageView : ImageView,Com.Bumptech.Glide.Request.IRequestListener
    {
        private string _imageName;
		/// <summary>
		/// Set after the first OnMeasure; until then ImageName only stores the name.
		/// </summary>
		private bool _measured;
		public PeltetixImageView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {

        }

        public PeltetixImageView(Context context)
            : base(context)
        {
            Init();
        }

        public PeltetixImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init();
        }

        public PeltetixImageView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        public PeltetixImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Init();
        }

        public string ImageName
        {
            get { return _imageName; }
            set
            {
                // Null or empty names are ignored, so the current image stays; the same name is
                // not loaded again.
                if (_imageName == value || string.IsNullOrEmpty(value)) return;
                _imageName = value;
				if (!_measured) return;
				SetImage(_imageName);
			}
        }


        private void SetImage(string value) {
			// StripPhotoName removes the '#' suffix from value before it is used as the file name;
			// for example, "a#locked" loads "a" with locked set to true.
			var locked = StripPhotoName(ref value) == "locked";

            SetImage(value, locked);
        }

        private void SetImage(string imageName,bool locked)
        {
			
		    var maxSize = GetMaxImageSize();
			// A cap of 0 means no cap. For example, a measured width of 600 with a cap of 400
			// gives a width of 400 and a height of (int)(400 * 0.6666667) = 266.
			var imageWidth = maxSize == 0 ? MeasuredWidth : System.Math.Min(MeasuredWidth, maxSize);
            var imageHeight = (int) (imageWidth * GetApectRato());
            var builder = Glide.With(Context).Load(Android.Net.Uri.Parse($"file:///android_asset/{imageName}.jpg"));
            if (WithCircleTransform)
                builder.BitmapTransform(new GlideCropCircleTransformation(Context));
            // Listener routes Glide's callbacks to this view, and Override fixes the decoded size.
            builder.Listener(this).Override(imageWidth,imageHeight).Into(this);
		}

	    public virtual bool WithCircleTransform => false;

        private string StripPhotoName(ref string source) {
	        // A name containing "locked" is expected in the form "name#locked"; the part before
	        // '#' becomes the file name and the part after it is returned (none without a '#').
	        if (source.Contains("locked")) {
                var split = source.Split('#');
				source = split[0];
		      return   split.Length > 1 ? split[1] : string.Empty;
	        }
            else return string.Empty;
        }


		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) {
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
			// Height is forced to width times the ratio, whatever the spec allows; a width of 300
			// gives a height of 200.
			var calculatedHeight = (int) (MeasuredWidth * GetApectRato());
			SetMeasuredDimension(MeasuredWidth, calculatedHeight);
			// Only the first measure loads a pending image; later measure passes do not reload it.
			if (!_measured && !string.IsNullOrEmpty(_imageName))
				SetImage(_imageName);
             _measured = true;
		}

        protected virtual float GetApectRato() {
			return 0.6666667f;
		}

	    public event EventHandler ImageLoaded;

	    protected void RaiseImageLoaded() {
	        ImageLoaded?.Invoke(this, EventArgs.Empty);

	    }

		protected virtual int GetMaxImageSize() => 0;

		private void Init()
        {

        }

        public bool OnException(Exception p0, Java.Lang.Object p1, ITarget p2, bool p3)
        {
            // Returning false lets Glide go on with its default failure handling.
            return false;
        }

        public bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, bool p3, bool p4)
        {
            // Returning false lets Glide set the loaded resource on this view after the event is
            // raised.
            RaiseImageLoaded();
            return false;
        }
    }
}
