// Stand-in for Android.Widget: widgets as plain views holding text, images, progress and checked
// state, raising their events when the user (or code) changes them; toasts are recorded.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;

namespace Android.Text
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text)
        {
            Text = text;
        }

        public IEnumerable<char> Text { get; }
    }

    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3
    }
}

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public FrameLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public LinearLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Orientation Orientation { get; set; }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public RelativeLayout(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TextView : View
    {
        private string _text = string.Empty;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        /// <summary>Setting the text tells the text-changed listeners, whoever set it.</summary>
        public virtual string Text
        {
            get => _text;
            set
            {
                value = value ?? string.Empty;
                // Setting the same text again raises no TextChanged here; Android's setText
                // notifies its watchers on every call.
                if (value == _text)
                    return;
                _text = value;
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(value));
                ActivityThread.NotifyScreenChanged();
            }
        }

        public string Hint { get; set; }
        public Color TextColor { get; private set; }
        public Typeface Typeface { get; private set; }

        public void SetTypeface(Typeface typeface) => Typeface = typeface;
        public Android.Text.InputTypes InputType { get; set; }

        public void SetText(string text, BufferType type) => Text = text;

        public void SetTextColor(Color color) => TextColor = color;

        public enum BufferType
        {
            Normal = 0,
            Spannable = 2
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class CompoundButton : Button
    {
        private bool _checked;

        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public CompoundButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (value == _checked)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        /// <summary>A tap flips the check.</summary>
        public override bool PerformClick()
        {
            // A disabled button neither toggles nor reports the click, and an enabled one returns
            // true even with no listener; Android's CompoundButton toggles and returns whether a
            // listener handled the click.
            if (!Enabled)
                return false;
            Checked = !Checked;
            base.PerformClick();
            return true;
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public ImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Drawable Drawable { get; private set; }

        /// <summary>The name of the picture shown: a drawable resource or a file.</summary>
        public string DrawableName
        {
            get => (Drawable as BitmapDrawable)?.Name;
            set => Drawable = value == null ? null : new BitmapDrawable { Name = value };
        }

        public void SetImageResource(int resId) => Drawable = resId == 0 ? null : Context.Resources.GetDrawable(resId);

        public void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        /// <summary>
        /// The bitmap is ignored and the image becomes a drawable named "bitmap", while Android
        /// shows the bitmap itself.
        /// </summary>
        public void SetImageBitmap(Bitmap bitmap) => Drawable = new BitmapDrawable { Name = "bitmap" };
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { Background = new Drawable(); }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { Background = new Drawable(); }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Background = new Drawable(); }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { Background = new Drawable(); }
        public ImageButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class ProgressBar : View
    {
        private int _progress;

        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public ProgressBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }
        public Drawable ProgressDrawable { get; set; } = new Drawable();

        public int Progress
        {
            get => _progress;
            set
            {
                // Any value is stored as given, so Progress = 150 with Max 100 stays 150; Android
                // clamps it to the range up to Max.
                _progress = value;
                ActivityThread.NotifyScreenChanged();
            }
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(Context context, string text)
        {
            _text = text;
            View = new TextView(context) { Text = text };
        }

        public View View { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(context, text);

        public void Show()
        {
            // Show only adds the text given to MakeText to ActivityThread.Toasts, so replacing
            // View changes nothing recorded and the duration is ignored; Android displays the
            // toast on screen.
            lock (ActivityThread.Toasts) ActivityThread.Toasts.Add(_text);
            ActivityThread.NotifyScreenChanged();
        }
    }
}

namespace Android.Widget
{
    using System;
    using Android.Content;
    using Android.Util;
    using Android.Views;

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public void NotifyDataSetChanged() => Changed?.Invoke();
    }

    /// <summary>Shows a view from its adapter for every item; a tap on one raises ItemClick.</summary>
    public class ListView : ViewGroup
    {
        private BaseAdapter _adapter;

        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public BaseAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                    _adapter.Changed -= Rebind;
                _adapter = value;
                if (_adapter != null)
                    _adapter.Changed += Rebind;
                Rebind();
            }
        }

        /// <summary>
        /// Every item's view is created at once with no view to reuse, unlike Android's ListView,
        /// which builds only the rows on screen and passes recycled views as convertView.
        /// </summary>
        private void Rebind()
        {
            RemoveAllViews();
            if (_adapter == null)
                return;
            for (var position = 0; position < _adapter.Count; position++)
            {
                var item = _adapter.GetView(position, null, this);
                var index = position;
                // ItemClick here rides on the item view's own Click, so it fires only through
                // PerformClick on an enabled item view.
                item.Click += (s, e) => ItemClick?.Invoke(this, new ItemClickEventArgs(index));
                // Android's ListView throws on AddView; this one holds its rows as ordinary
                // children.
                AddView(item);
            }
        }
    }
}
