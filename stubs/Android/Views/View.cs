// Stand-in for Android.Views: views as plain objects holding their id, visibility, colours and
// listeners; a layout inflater that builds views from the app's layout files; windows and menus.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum LayoutDirection
    {
        Ltr = 0,
        Rtl = 1,
        Inherit = 2,
        Locale = 3
    }

    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 0x04000000,
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000)
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648
    }

    public interface IViewParent
    {
    }

    public class View : Java.Lang.Object
    {
        private ViewStates _visibility;
        private Context _context;

        public View(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// The attribute set is ignored by the view constructors here, and LayoutInflater applies a
        /// handful of framework attributes afterwards; Android's constructors read the attributes
        /// themselves.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
        }

        public View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public class LongClickEventArgs : EventArgs
        {
            public bool Handled { get; set; } = true;
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;

        public Context Context => _context ?? Application.Context;
        public Android.Content.Res.Resources Resources => Context.Resources;
        public int Id { get; set; } = -1;
        public object Tag { get; set; }
        public IViewParent Parent { get; internal set; }
        /// <summary>
        /// A new view already has margin layout parameters of match-parent width and wrap-content
        /// height; in Android it has none until it is added to a parent.
        /// </summary>
        public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.MarginLayoutParams(-1, -2);
        public virtual bool Enabled { get; set; } = true;
        public bool Selected { get; set; }
        public bool Clickable { get; set; }
        public float Alpha { get; set; } = 1;
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float TranslationY { get; set; }
        public float TranslationX { get; set; }
        public Drawable Background { get; set; }
        public LayoutDirection LayoutDirection { get; set; }
        public string ContentDescription { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingTop { get; set; }
        public int PaddingBottom { get; set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        /// <summary>
        /// Width and Height are the measured size here; in Android they come from the layout
        /// bounds.
        /// </summary>
        public int Width => MeasuredWidth;
        public int Height => MeasuredHeight;
        public ViewTreeObserver ViewTreeObserver => Observer;
        public View RootView => Root;
        private ViewTreeObserver Observer { get; } = new ViewTreeObserver();

        private View Root
        {
            get
            {
                var view = this;
                while (view.Parent is View parent)
                    view = parent;
                return view;
            }
        }

        public virtual ViewStates Visibility
        {
            get => _visibility;
            set
            {
                _visibility = value;
                ActivityThread.NotifyScreenChanged();
            }
        }

        /// <summary>True when this view and those it sits in are visible.</summary>
        public bool IsShown => Visibility == ViewStates.Visible && (!(Parent is View parent) || parent.IsShown);

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        /// <summary>
        /// Each call adds another handler, so earlier listeners keep running; Android keeps only
        /// the last listener set and also makes the view clickable.
        /// </summary>
        public void SetOnClickListener(IOnClickListener listener) => Click += (s, e) => listener.OnClick(this);

        /// <summary>A tap: the click listeners run while the view is enabled.</summary>
        public virtual bool PerformClick()
        {
            // A disabled view refuses the click here; Android's performClick calls the listener
            // whatever the enabled state.
            if (!Enabled || Click == null)
                return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            // Returns true once a listener runs, without reading Handled; Android returns what the
            // listener reports.
            if (!Enabled || LongClick == null)
                return false;
            LongClick(this, new LongClickEventArgs());
            return true;
        }

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => FindViewTraversal(id) as T;

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public void RequestLayout() => ActivityThread.NotifyScreenChanged();

        public void Invalidate()
        {
        }

        public bool Post(Action action)
        {
            Android.OS.Looper.MainLooper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Android.OS.Looper.MainLooper.Post(action, delayMillis);
            return true;
        }

        /// <summary>Sizes the view: a screen-wide row unless the view says otherwise.</summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        /// <summary>
        /// The raw measure specs become the measured size here, so MakeMeasureSpec(100, Exactly)
        /// gives a width of 1073741924; Android's default decodes the spec and takes the suggested
        /// minimum size into account.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => SetMeasuredDimension(widthMeasureSpec, heightMeasureSpec);

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        protected virtual void OnFinishInflate()
        {
        }

        internal void PerformFinishInflate() => OnFinishInflate();

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void OnAttachedToWindow()
        {
        }

        protected virtual void OnDetachedFromWindow()
        {
        }

        /// <summary>Measures the tree under this view, then tells its layout listeners.</summary>
        internal void LayoutPass(int width)
        {
            MeasureTree(this, width);
            DispatchLayout(this);
        }

        private static void MeasureTree(View view, int width)
        {
            view.Measure(width, 48);
            if (view is ViewGroup group)
                foreach (var child in group.Children.ToList())
                    MeasureTree(child, width);
        }

        private static void DispatchLayout(View view)
        {
            view.Observer.DispatchGlobalLayout();
            if (view is ViewGroup group)
                foreach (var child in group.Children.ToList())
                    DispatchLayout(child);
        }

        public static class MeasureSpec
        {
            public static int GetSize(int measureSpec) => measureSpec & 0x3FFFFFFF;
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & unchecked((int)0xC0000000));
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => size | (int)mode;
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        private readonly List<IOnGlobalLayoutListener> _listeners = new List<IOnGlobalLayoutListener>();

        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _listeners.Add(listener);

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _listeners.Remove(listener);

        internal void DispatchGlobalLayout()
        {
            foreach (var listener in _listeners.ToList())
                listener.OnGlobalLayout();
        }
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        public ViewGroup(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
        }

        public IReadOnlyList<View> Children => _children;
        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual void AddView(View child) => AddView(child, _children.Count);

        /// <summary>
        /// A child that already has a parent is moved here, where Android throws
        /// IllegalStateException; an index of -1, which Android treats as the end, reaches Insert
        /// as -1 and throws.
        /// </summary>
        public virtual void AddView(View child, int index)
        {
            (child.Parent as ViewGroup)?.RemoveView(child);
            _children.Insert(Math.Min(index, _children.Count), child);
            child.Parent = this;
            ActivityThread.NotifyScreenChanged();
        }

        public virtual void RemoveView(View child)
        {
            if (_children.Remove(child))
                child.Parent = null;
            ActivityThread.NotifyScreenChanged();
        }

        public virtual void RemoveAllViews()
        {
            foreach (var child in _children)
                child.Parent = null;
            _children.Clear();
            ActivityThread.NotifyScreenChanged();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    /// <summary>The activity's window: a decor view whose content frame holds the content view.</summary>
    public class Window : Java.Lang.Object
    {
        public Window(Context context)
        {
            DecorView = new Android.Widget.FrameLayout(context);
            ContentParent = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            DecorView.AddView(ContentParent);
        }

        public ViewGroup DecorView { get; }
        public ViewGroup ContentParent { get; }
        public WindowManagerFlags Flags { get; private set; }

        public void SetContentView(View view)
        {
            ContentParent.RemoveAllViews();
            ContentParent.AddView(view);
            var root = DecorView;
            Android.OS.Looper.MainLooper.Post(() => root.LayoutPass(360));
        }

        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;

        public void ClearFlags(WindowManagerFlags flags) => Flags &= ~flags;

        /// <summary>
        /// Does nothing here, unlike Android, which tints the status bar.
        /// </summary>
        public void SetStatusBarColor(Color color)
        {
        }
    }

    public static class ViewAnimationUtils
    {
        /// <summary>
        /// Returns a new base Animator and ignores every argument; Android builds a reveal animator
        /// from them.
        /// </summary>
        public static Android.Animation.Animator CreateCircularReveal(View view, int centerX, int centerY, float startRadius, float endRadius)
            => new Android.Animation.Animator();
    }
}
