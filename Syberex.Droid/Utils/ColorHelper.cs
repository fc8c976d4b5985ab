using Android.Content;
using Android.Graphics;
using Com.Bumptech.Glide.Load.Engine.BitmapRecycle;
using Com.Bumptech.Glide.Load.Resource.Bitmap;

namespace Syberex.Droid.Utils
{
    public static class ColorHelper
    {
        /// <summary>The colour a fifth of the way to white.</summary>
        public static Color ToLighter(Color color) => Blend(color, 255, 0.2f);

        /// <summary>The colour a fifth of the way to black.</summary>
        public static Color ToDarker(Color color) => Blend(color, 0, 0.2f);

        private static Color Blend(Color color, int towards, float amount)
            => new Color((byte)(color.R + (towards - color.R) * amount), (byte)(color.G + (towards - color.G) * amount),
                (byte)(color.B + (towards - color.B) * amount), color.A);
    }

    /// <summary>Crops a loaded picture to a circle.</summary>
    public class GlideCropCircleTransformation : BitmapTransformation
    {
        public GlideCropCircleTransformation(Context context) : base(context)
        {
        }

        public override string Id => "crop_circle";

        protected override Bitmap Transform(IBitmapPool pool, Bitmap toTransform, int outWidth, int outHeight)
        {
            var size = System.Math.Min(outWidth, outHeight);
            return Bitmap.CreateScaledBitmap(toTransform, size, size, true);
        }
    }
}
