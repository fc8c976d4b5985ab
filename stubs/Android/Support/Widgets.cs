// Stand-in for the support libraries' widgets and app compat activity: a recycler view that binds
// each item of its adapter, a view pager showing its current page's fragment, tabs, toolbars,
// drawers and snack bars as plain views.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.App;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }
        public bool DisplayHomeAsUpEnabled { get; private set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUpEnabled = showHomeAsUp;
        /// <summary>
        /// This does nothing in this stub, unlike the support library, where it makes the action
        /// bar's home button clickable.
        /// </summary>
        public void SetHomeButtonEnabled(bool enabled)
        {
        }
    }

    public class AppCompatActivity : FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        /// <summary>The toolbar becomes the action bar, titled with the activity's label until the app sets a title.</summary>
        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            SupportActionBar = toolbar.ActionBar;
            if (string.IsNullOrEmpty(SupportActionBar.Title))
                SupportActionBar.Title = Resources.Resolve(((ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute)))?.Label);
        }
    }

    public class AppCompatDialogFragment : DialogFragment
    {
    }

    public class ActionBarDrawerToggle : Java.Lang.Object, Android.Support.V4.Widget.DrawerLayout.IDrawerListener
    {
        /// <summary>
        /// This stub ignores every argument, and its other members are empty. The support library's
        /// toggle draws the drawer indicator on the toolbar and keeps it in step with the drawer.
        /// </summary>
        public ActionBarDrawerToggle(Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar,
            int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
        }

        public void SyncState()
        {
        }

        public void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
        }

        public virtual void OnDrawerOpened(View drawerView)
        {
        }

        public virtual void OnDrawerClosed(View drawerView)
        {
        }
    }

    public static class NotificationCompat
    {
        public class MediaStyle : Android.Support.V4.App.NotificationCompat.Style
        {
            public MediaStyle(Android.Support.V4.App.NotificationCompat.Builder builder)
            {
            }

            /// <summary>
            /// The action indices are ignored here, so nothing sets which actions the compact
            /// notification shows, unlike the support library's media style.
            /// </summary>
            public MediaStyle SetShowActionsInCompactView(params int[] actions) => this;
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public Toolbar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Android.Support.V7.App.ActionBar ActionBar { get; } = new Android.Support.V7.App.ActionBar();

        public string Title
        {
            get => ActionBar.Title;
            set => ActionBar.Title = value;
        }
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class DefaultItemAnimator : RecyclerView.ItemAnimator
    {
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Vertical = 1;

        public LinearLayoutManager(Context context)
        {
        }

        /// <summary>
        /// The orientation and reverse-layout arguments are dropped in this stub, so nothing
        /// records or applies them as the support library's layout manager would.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
        }

        public int FindLastVisibleItemPosition() => RecyclerView?.LastVisiblePosition ?? -1;

        public int FindFirstVisibleItemPosition() => RecyclerView?.FirstVisiblePosition ?? -1;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
            SpanCount = spanCount;
        }

        public int SpanCount { get; set; }
    }

    /// <summary>
    /// Shows every item of its adapter as a child view; the user sees a window of VisibleCount items
    /// from FirstVisiblePosition, which scrolling moves.
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        private Adapter _adapter;
        private LayoutManager _layoutManager;
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public RecyclerView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// This window of eight items exists only in this stub. On Android, which items are visible
        /// depends on the sizes of the views and the list.
        /// </summary>
        public const int VisibleCount = 8;
        public int FirstVisiblePosition { get; private set; }
        public int LastVisiblePosition => Math.Min(FirstVisiblePosition + VisibleCount, _holders.Count) - 1;
        public bool HasFixedSize { get; set; }
        public IReadOnlyList<ViewHolder> Holders => _holders;

        public Adapter GetAdapter() => _adapter;

        public virtual Adapter SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
                _adapter.Observer = null;
            _adapter = adapter;
            if (adapter != null)
                adapter.Observer = this;
            RequestRebind();
            return adapter;
        }

        private int _rebindRequested;

        /// <summary>As Android lays out on the main thread's next turn, the items' views are made then, once for all changes before it.</summary>
        internal void RequestRebind()
        {
            if (System.Threading.Interlocked.Exchange(ref _rebindRequested, 1) == 0)
                Android.OS.Looper.MainLooper.Post(() =>
                {
                    _rebindRequested = 0;
                    Rebind();
                });
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager = layout;
            layout.RecyclerView = this;
        }

        public LayoutManager GetLayoutManager() => _layoutManager;

        public void SetItemAnimator(ItemAnimator animator)
        {
        }

        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);

        public void RemoveOnScrollListener(OnScrollListener listener) => _scrollListeners.Remove(listener);

        /// <summary>Scrolls so the item is in view, as a drag would, telling the scroll listeners.</summary>
        public void ScrollToPosition(int position)
        {
            var first = Math.Max(0, Math.Min(position - VisibleCount + 1, _holders.Count - VisibleCount));
            var dy = first - FirstVisiblePosition;
            FirstVisiblePosition = Math.Max(0, first);
            foreach (var listener in _scrollListeners.ToList())
                listener.OnScrolled(this, 0, dy);
            ActivityThread.NotifyScreenChanged();
        }

        /// <summary>Creates and binds a view for every item again.</summary>
        internal void Rebind()
        {
            foreach (var old in _holders)
                _adapter?.OnViewRecycled(old);
            _holders.Clear();
            RemoveAllViews();
            if (_adapter == null)
                return;
            // Every item gets its own holder and view in this stub. The support library creates
            // and binds only enough holders to fill the screen, and recycles them as it scrolls.
            for (var position = 0; position < _adapter.ItemCount; position++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(position));
                holder.AdapterPosition = position;
                _adapter.OnBindViewHolder(holder, position, new List<Java.Lang.Object>());
                _holders.Add(holder);
                AddView(holder.ItemView);
            }
            FirstVisiblePosition = Math.Max(0, Math.Min(FirstVisiblePosition, _holders.Count - VisibleCount));
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Observer { get; set; }

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual void OnViewRecycled(ViewHolder holder)
            {
            }

            public void NotifyDataSetChanged() => Observer?.RequestRebind();
            /// <summary>
            /// Every narrower notification here rebinds the whole list, like NotifyDataSetChanged.
            /// The support library updates and animates just the named positions.
            /// </summary>
            public void NotifyItemInserted(int position) => NotifyDataSetChanged();
            public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
            public void NotifyItemChanged(int position) => NotifyDataSetChanged();
            public void NotifyItemMoved(int fromPosition, int toPosition) => NotifyDataSetChanged();
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => NotifyDataSetChanged();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => NotifyDataSetChanged();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => NotifyDataSetChanged();
        }

        public class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(View itemView)
            {
                ItemView = itemView;
            }

            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
            public int LayoutPosition => AdapterPosition;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
            }

            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
            {
            }
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class SearchView : LinearLayout
    {
        public SearchView(Context context) : base(context) { }
        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public interface IOnCloseListener
        {
            bool OnClose();
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }
            public string NewText { get; }
        }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

        public string QueryHint { get; set; }
        public string Query { get; private set; } = string.Empty;

        /// <summary>Typing in the search box: the listeners hear each new text.</summary>
        public void SetQuery(string query, bool submit)
        {
            // The submit flag is ignored in this stub. In the support library, true also submits
            // the query to the query-text-submit listeners.
            Query = query ?? string.Empty;
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, Query));
        }
    }
}

namespace Android.Support.V7.Widget.Helper
{
    public class ItemTouchHelper : Java.Lang.Object
    {
    }
}

namespace Android.Support.V7.Graphics
{
    public class Palette : Java.Lang.Object
    {
        /// <summary>A colour with the text colours that read well on it.</summary>
        public class Swatch : Java.Lang.Object
        {
            public Swatch(int color, int population)
            {
                var c = new Color(color);
                // The text colours are fixed black or white ones, chosen by a brightness
                // threshold. The support library instead computes the least alpha of white or
                // black that meets a contrast ratio against the colour.
                var light = (c.R * 299 + c.G * 587 + c.B * 114) / 1000 > 150;
                TitleTextColor = light ? unchecked((int)0xB3000000) : unchecked((int)0xB3FFFFFF);
                BodyTextColor = light ? unchecked((int)0x8A000000) : unchecked((int)0x8AFFFFFF);
                Rgb = color;
            }

            public int Rgb { get; }
            public int TitleTextColor { get; }
            public int BodyTextColor { get; }
        }
    }
}

namespace Android.Support.V4.View
{
    using Android.Views;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
    }

    /// <summary>Pages from its adapter; the current page's fragment is the one shown.</summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter _adapter;
        private int _currentItem;
        private readonly Dictionary<int, Fragment> _pages = new Dictionary<int, Fragment>();

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                ShowPage(0);
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            set => SetCurrentItem(value, true);
        }

        /// <summary>
        /// Here PageSelected fires even when the item is already current. Android's pager notifies
        /// only when the page actually changes.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            ShowPage(item);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        private void ShowPage(int position)
        {
            _currentItem = position;
            if (!(_adapter is FragmentPagerAdapter fragments) || position >= _adapter.Count)
                return;
            if (Id <= 0)
                Id = GetHashCode() & 0x7FFFFF;
            if (!_pages.TryGetValue(position, out var page))
                _pages[position] = page = fragments.GetItem(position);
            // Only the current page's fragment stays added in this stub. Android's pager also
            // keeps the neighbouring pages within its offscreen limit.
            foreach (var other in _pages.Values.Where(p => p != page && p.IsAdded))
                fragments.Manager.BeginTransaction().Remove(other).Commit();
            if (!page.IsAdded)
                fragments.Manager.BeginTransaction().Add(Id, page, "page:" + position).Commit();
        }
    }

    public class ViewPropertyAnimatorCompat : Java.Lang.Object
    {
        private readonly View _view;
        private readonly List<Action> _changes = new List<Action>();
        private Java.Lang.IRunnable _endAction;

        /// <summary>As on Android, the animation starts by itself on the next turn of the main thread.</summary>
        internal ViewPropertyAnimatorCompat(View view)
        {
            _view = view;
            Android.OS.Looper.MainLooper.Post(Run);
        }

        /// <summary>
        /// Duration and interpolator are ignored. The queued values are set all at once on the next
        /// main-thread turn, instead of being animated over time as on Android.
        /// </summary>
        public ViewPropertyAnimatorCompat SetDuration(long value) => this;
        public ViewPropertyAnimatorCompat SetInterpolator(Android.Views.Animations.IInterpolator value) => this;
        public ViewPropertyAnimatorCompat WithLayer() => this;
        public ViewPropertyAnimatorCompat ScaleX(float value) { _changes.Add(() => _view.ScaleX = value); return this; }
        public ViewPropertyAnimatorCompat ScaleY(float value) { _changes.Add(() => _view.ScaleY = value); return this; }
        public ViewPropertyAnimatorCompat ScaleXBy(float value) { _changes.Add(() => _view.ScaleX += value); return this; }
        public ViewPropertyAnimatorCompat ScaleYBy(float value) { _changes.Add(() => _view.ScaleY += value); return this; }
        public ViewPropertyAnimatorCompat TranslationY(float value) { _changes.Add(() => _view.TranslationY = value); return this; }
        public ViewPropertyAnimatorCompat Alpha(float value) { _changes.Add(() => _view.Alpha = value); return this; }
        public ViewPropertyAnimatorCompat WithEndAction(Java.Lang.IRunnable runnable) { _endAction = runnable; return this; }

        public void Start()
        {
        }

        private void Run()
        {
            foreach (var change in _changes)
                change();
            _endAction?.Run();
        }
    }

    public static class ViewCompat
    {
        public static ViewPropertyAnimatorCompat Animate(View view) => new ViewPropertyAnimatorCompat(view);

        /// <summary>
        /// Elevation is not applied in this stub, unlike the support library, which sets it on the
        /// view on platforms that support it.
        /// </summary>
        public static void SetElevation(View view, float elevation)
        {
        }
    }

    public static class MenuItemCompat
    {
        public static View GetActionView(IMenuItem item) => item.ActionView;

        public static bool ExpandActionView(IMenuItem item)
        {
            ((MenuItem)item).IsActionViewExpanded = true;
            return true;
        }
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    public class DrawerLayout : ViewGroup
    {
        private readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public interface IDrawerListener
        {
            void OnDrawerOpened(View drawerView);
            void OnDrawerClosed(View drawerView);
        }

        public bool IsOpen { get; private set; }

        /// <summary>The views after the first are drawers, out of sight while closed.</summary>
        public override void AddView(View child, int index)
        {
            base.AddView(child, index);
            if (ChildCount > 1)
                child.Visibility = IsOpen ? ViewStates.Visible : ViewStates.Gone;
        }

        private void ShowDrawers(bool open)
        {
            IsOpen = open;
            for (var i = 1; i < ChildCount; i++)
                GetChildAt(i).Visibility = open ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// This adds a listener alongside any already set. The support library's SetDrawerListener
        /// replaces the previous listener.
        /// </summary>
        public void SetDrawerListener(IDrawerListener listener) => _listeners.Add(listener);

        public void AddDrawerListener(IDrawerListener listener) => _listeners.Add(listener);

        public void OpenDrawer(int gravity)
        {
            ShowDrawers(true);
            foreach (var listener in _listeners.ToList())
                listener.OnDrawerOpened(this);
            ActivityThread.NotifyScreenChanged();
        }

        public void CloseDrawers()
        {
            if (!IsOpen)
                return;
            ShowDrawers(false);
            foreach (var listener in _listeners.ToList())
                listener.OnDrawerClosed(this);
            ActivityThread.NotifyScreenChanged();
        }

        public bool IsDrawerOpen(int gravity) => IsOpen;
    }

    public static class GravityCompat
    {
        public const int Start = 8388611;
    }
}

namespace Android.Support.Design.Widget
{
    using Android.Support.V4.View;

    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FloatingActionButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public FloatingActionButton(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public void Show() => Visibility = ViewStates.Visible;
        public void Hide() => Visibility = ViewStates.Gone;
    }

    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Error { get; set; }
        public bool ErrorEnabled { get; set; }
    }

    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CoordinatorLayout : FrameLayout
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    /// <summary>Tabs: one text view per page of the pager, a tap on which shows that page.</summary>
    public class TabLayout : LinearLayout
    {
        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public void SetupWithViewPager(ViewPager viewPager)
        {
            RemoveAllViews();
            for (var i = 0; i < viewPager.Adapter.Count; i++)
            {
                var position = i;
                var tab = new TextView(Context) { Text = viewPager.Adapter.GetPageTitleFormatted(i)?.ToString() };
                tab.Click += (s, e) => viewPager.CurrentItem = position;
                AddView(tab);
            }
        }
    }

    public class Snackbar : Java.Lang.Object
    {
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        private Snackbar(string text)
        {
            Text = text;
            View = new TextView(Application.Context) { Text = text };
        }

        public string Text { get; }
        public View View { get; }

        /// <summary>
        /// The anchor view and duration are ignored. Show only records the text with the toasts,
        /// and Dismiss does nothing, unlike the design library's snack bar.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(text);

        public void Show()
        {
            lock (ActivityThread.Toasts) ActivityThread.Toasts.Add(Text);
            ActivityThread.NotifyScreenChanged();
        }

        public void Dismiss()
        {
        }
    }
}
