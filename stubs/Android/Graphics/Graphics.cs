// Stand-in for Android.Graphics, Android.Util, Android.Net and the animation APIs: values kept as
// data; animations end at once with their final values.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color : IEquatable<Color>
    {
        public Color(int argb)
        {
            Argb = argb;
        }

        public Color(byte r, byte g, byte b, byte a = 255)
        {
            Argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public int Argb { get; }
        public byte A => (byte)(Argb >> 24);
        public byte R => (byte)(Argb >> 16);
        public byte G => (byte)(Argb >> 8);
        public byte B => (byte)Argb;

        public static Color Transparent => new Color(0);
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Green => new Color(unchecked((int)0xFF00FF00));
        public static Color LightGreen => new Color(unchecked((int)0xFF90EE90));
        public static Color DarkGreen => new Color(unchecked((int)0xFF006400));
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public static Color DarkGray => new Color(unchecked((int)0xFF444444));
        public static Color LightGray => new Color(unchecked((int)0xFFCCCCCC));
        public static Color OrangeRed => new Color(unchecked((int)0xFFFF4500));

        /// <summary>"#RRGGBB" or "#AARRGGBB".</summary>
        public static Color ParseColor(string colorString)
        {
            // Only hex is read here, so a color name such as "red", which Android's parseColor
            // accepts, throws a FormatException instead.
            var hex = colorString.TrimStart('#');
            var value = uint.Parse(hex, NumberStyles.HexNumber);
            return new Color(unchecked((int)(hex.Length == 6 ? 0xFF000000 | value : value)));
        }

        public static implicit operator int(Color color) => color.Argb;
        public static bool operator ==(Color a, Color b) => a.Argb == b.Argb;
        public static bool operator !=(Color a, Color b) => a.Argb != b.Argb;
        public bool Equals(Color other) => Argb == other.Argb;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        public override int GetHashCode() => Argb;
        public override string ToString() => "#" + ((uint)Argb).ToString("x8");
    }

    public static class PorterDuff
    {
        public enum Mode
        {
            SrcIn = 5,
            SrcAtop = 9
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1
    }

    public class Paint : Java.Lang.Object
    {

        public enum Align
        {
            Left,
            Center,
            Right
        }

        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
        }

        public Color Color { get; set; }
        public float TextSize { get; set; }
        public Align TextAlign { get; set; }
        public Typeface Typeface { get; set; }

        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        /// <summary>
        /// Each character counts as half the text size rather than its glyph width as on Android,
        /// so "abcd" at TextSize 20 measures 40.
        /// </summary>
        public float MeasureText(string text) => (text ?? string.Empty).Length * TextSize / 2;

        public float Descent() => TextSize / 4;

        public float Ascent() => -TextSize;
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager assets, string path) => new Typeface();
    }

    public class Canvas : Java.Lang.Object
    {
        public List<string> Texts { get; } = new List<string>();

        public void DrawText(string text, float x, float y, Paint paint) => Texts.Add(text);
    }

    public class Bitmap : Java.Lang.Object
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap { Width = dstWidth, Height = dstHeight };
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeStream(System.IO.Stream stream)
        {
            // The stream is disposed and an empty 0 by 0 bitmap is returned. Android's
            // decodeStream leaves the stream open and returns null for data it can't decode.
            stream?.Dispose();
            return new Bitmap();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Color? ColorFilter { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = color;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    /// <summary>A drawable resource or picture, known by its name.</summary>
    public class BitmapDrawable : Drawable
    {
        public string Name { get; set; }
    }

    public class AnimationDrawable : Drawable
    {
        public bool OneShot { get; set; }
        public bool IsRunning { get; private set; }
        public void Start() => IsRunning = true;
        public void Stop() => IsRunning = false;
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        string GetAttributeValue(string namespaceUri, string name);
    }

    public enum DataType
    {
        FirstColorInt = 28,
        LastColorInt = 31
    }

    public class TypedValue : Java.Lang.Object
    {
        public DataType Type { get; set; }
        public int Data { get; set; }
        public int ResourceId { get; set; }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 1;
        public int WidthPixels { get; set; } = 360;
        public int HeightPixels { get; set; } = 640;
    }

    public enum ComplexUnitType
    {
        Dip = 1,
        Sp = 2
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _value;

        private Uri(string value)
        {
            _value = value;
        }

        public string Scheme => _value.Contains(":") ? _value.Substring(0, _value.IndexOf(':')) : null;
        public string Path => Scheme == "file" ? new System.Uri(_value).LocalPath : (System.Uri.TryCreate(_value, UriKind.Absolute, out var u) ? u.AbsolutePath : _value);

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(System.IO.Path.GetFullPath(file.Path)).AbsoluteUri);

        public override string ToString() => _value;
    }
}

namespace Android.Net.Wifi
{
    public enum WifiMode
    {
        Full = 1
    }

    public class WifiManager : Java.Lang.Object
    {
        public class WifiLock : Java.Lang.Object
        {
            public bool IsHeld { get; private set; }
            public void Acquire() => IsHeld = true;
            public void Release() => IsHeld = false;
        }

        public WifiLock CreateWifiLock(WifiMode lockType, string tag) => new WifiLock();
    }
}

namespace Android.Animation
{
    public class Animator : Java.Lang.Object
    {
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationStart;

        public virtual Animator SetDuration(long duration) => this;

        /// <summary>Animations here take no time: they start and end at once.</summary>
        public virtual void Start()
        {
            AnimationStart?.Invoke(this, EventArgs.Empty);
            OnEnd();
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnEnd()
        {
        }

        public void Cancel()
        {
        }
    }

    public class ValueAnimator : Animator
    {
        private readonly int[] _ints;
        public event EventHandler<AnimatorUpdateEventArgs> Update;

        private ValueAnimator(int[] values)
        {
            _ints = values;
        }

        public object AnimatedValue { get; private set; }

        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator(values);

        public new ValueAnimator SetDuration(long duration) => this;

        public void SetInterpolator(Android.Views.Animations.IInterpolator interpolator)
        {
        }

        protected override void OnEnd()
        {
            // Each given value is reported once, in order, rather than interpolated over the
            // duration, so OfInt(0, 100) raises Update with 0 and then 100.
            foreach (var value in _ints)
            {
                AnimatedValue = value;
                Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            }
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation)
            {
                Animation = animation;
            }

            public ValueAnimator Animation { get; }
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator
    {
    }

    public class AccelerateInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public class Transformation : Java.Lang.Object
    {
    }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        protected virtual void ApplyTransformation(float interpolatedTime, Transformation t)
        {
        }

        /// <summary>
        /// This returns false here, where Android's Animation returns true unless a subclass
        /// overrides it.
        /// </summary>
        public virtual bool WillChangeBounds() => false;

        /// <summary>Applies the animation's end state at once.</summary>
        internal void RunToEnd() => ApplyTransformation(1, new Transformation());
    }

    public static class AnimationUtils
    {
        /// <summary>
        /// The id is ignored and an empty animation with Duration 0 is returned. Android loads the
        /// animation resource and throws for an id it lacks.
        /// </summary>
        public static Animation LoadAnimation(Android.Content.Context context, int id) => new Animation();
    }
}
