// Stand-in for Glide: loads a picture from the app's assets (file:///android_asset/...) into an
// image view on the main thread, telling the request's listener whether it was found.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Com.Bumptech.Glide.Load.Resource.Bitmap;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;

namespace Com.Bumptech.Glide.Request.Target
{
    public interface ITarget
    {
    }

    public class ImageViewTarget : Java.Lang.Object, ITarget
    {
        public ImageViewTarget(ImageView view)
        {
            View = view;
        }

        public ImageView View { get; }
    }
}

namespace Com.Bumptech.Glide.Request
{
    public interface IRequestListener
    {
        bool OnException(Java.Lang.Exception p0, Java.Lang.Object p1, ITarget p2, bool p3);
        bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, bool p3, bool p4);
    }
}

namespace Com.Bumptech.Glide.Request.Animation
{
    public interface IGlideAnimation
    {
    }
}

namespace Com.Bumptech.Glide.Load
{
    public interface ITransformation
    {
        string Id { get; }
    }
}

namespace Com.Bumptech.Glide.Load.Engine.BitmapRecycle
{
    public interface IBitmapPool
    {
    }
}

namespace Com.Bumptech.Glide.Load.Model.Stream
{
    public interface IStreamModelLoader
    {
    }
}

namespace Com.Bumptech.Glide.Load.Resource.Bitmap
{
    public abstract class BitmapTransformation : Java.Lang.Object, Com.Bumptech.Glide.Load.ITransformation
    {
        protected BitmapTransformation(Context context)
        {
        }

        public abstract string Id { get; }

        protected abstract Android.Graphics.Bitmap Transform(Com.Bumptech.Glide.Load.Engine.BitmapRecycle.IBitmapPool pool, Android.Graphics.Bitmap toTransform, int outWidth, int outHeight);
    }
}

namespace Com.Bumptech.Glide
{
    public class RequestManager : Java.Lang.Object
    {
        private readonly Context _context;

        internal RequestManager(Context context)
        {
            _context = context;
        }

        public DrawableTypeRequest Load(Android.Net.Uri uri) => new DrawableTypeRequest(_context, uri);
    }

    public class DrawableTypeRequest : Java.Lang.Object
    {
        private readonly Context _context;
        private readonly Android.Net.Uri _uri;
        private IRequestListener _listener;

        internal DrawableTypeRequest(Context context, Android.Net.Uri uri)
        {
            _context = context;
            _uri = uri;
        }

        /// <summary>
        /// The transformations are ignored in this stub, whereas Glide applies them to the loaded
        /// bitmap.
        /// </summary>
        public DrawableTypeRequest BitmapTransform(params BitmapTransformation[] transformations) => this;

        public DrawableTypeRequest Listener(IRequestListener listener)
        {
            _listener = listener;
            return this;
        }

        /// <summary>
        /// The size is ignored in this stub, whereas Glide loads the picture at this width and
        /// height.
        /// </summary>
        public DrawableTypeRequest Override(int width, int height) => this;

        public ITarget Into(ImageView view)
        {
            var target = new ImageViewTarget(view);
            Android.OS.Looper.MainLooper.Post(() =>
            {
                const string assets = "file:///android_asset/";
                // Only asset URIs resolve in this stub: any other URI gives a null path, so
                // opening fails and the listener gets OnException, whereas Glide would load it.
                var path = _uri.ToString().StartsWith(assets) ? _uri.ToString().Substring(assets.Length) : null;
                try
                {
                    _context.Assets.Open(path).Dispose();
                    view.SetImageDrawable(new BitmapDrawable { Name = path });
                    _listener?.OnResourceReady(null, null, target, false, true);
                }
                catch (Exception)
                {
                    _listener?.OnException(new Java.Lang.Exception("no picture at " + _uri), null, target, true);
                }
            });
            return target;
        }
    }

    public static class Glide
    {
        public static RequestManager With(Context context) => new RequestManager(context);
    }
}
