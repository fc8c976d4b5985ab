// Stand-in for MvvmCross's Android binding views: binding contexts that inflate and bind layouts,
// the recycler view and list view with their adapters, and item views bound to their items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.ExtensionMethods;

namespace MvvmCross.Binding.Droid.BindingContext
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public class MvxSimpleLayoutInflaterHolder : IMvxLayoutInflaterHolder
    {
        public MvxSimpleLayoutInflaterHolder(LayoutInflater inflater)
        {
            LayoutInflater = inflater;
        }

        public LayoutInflater LayoutInflater { get; }
    }

    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; }
        View BindingInflate(int resourceId, ViewGroup viewGroup);
        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        [ThreadStatic] private static Stack<IMvxAndroidBindingContext> _inflating;
        private readonly Context _context;

        public MvxAndroidBindingContext(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null) : base(source)
        {
            _context = context;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; }

        /// <summary>The binding context inflating now, for views that bind their own items.</summary>
        public static IMvxAndroidBindingContext Current => _inflating?.Count > 0 ? _inflating.Peek() : null;

        public View BindingInflate(int resourceId, ViewGroup viewGroup) => BindingInflate(resourceId, viewGroup, viewGroup != null);

        public View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            (_inflating ?? (_inflating = new Stack<IMvxAndroidBindingContext>())).Push(this);
            try
            {
                var inflater = LayoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(_context);
                return inflater.Inflate(resourceId, viewGroup, attachToRoot, (view, attributes) =>
                {
                    var template = attributes.GetAttributeValue(null, "MvxItemTemplate");
                    if (template != null && view.GetType().GetProperty("ItemTemplateId") is System.Reflection.PropertyInfo property)
                        property.SetValue(view, _context.Resources.GetIdentifier(template.Split('/').Last(), "layout", null));
                    var bind = attributes.GetAttributeValue(null, "MvxBind");
                    if (bind != null)
                        Bind(view, bind);
                });
            }
            finally
            {
                _inflating.Pop();
            }
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
            => ((IMvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup);

        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
            => ((IMvxAndroidBindingContext)owner.BindingContext).BindingInflate(resourceId, viewGroup, attachToRoot);
    }
}

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    public interface IMvxRecyclerViewHolder
    {
        object DataContext { get; set; }
    }

    /// <summary>An item's view bound to the item; a tap runs the adapter's item click with the item.</summary>
    public class MvxRecyclerViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder, IMvxRecyclerViewHolder, IMvxBindingContextOwner
    {
        public MvxRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView)
        {
            BindingContext = context;
            itemView.Click += (s, e) => Run(Click);
            itemView.LongClick += (s, e) => Run(LongClick);
        }

        public IMvxBindingContext BindingContext { get; set; }
        public ICommand Click { get; set; }
        public ICommand LongClick { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        private void Run(ICommand command)
        {
            if (command?.CanExecute(DataContext) == true)
                command.Execute(DataContext);
        }

        public virtual void OnViewRecycled() => BindingContext.DataContext = null;
    }

    public class MvxRecyclerAdapter : Android.Support.V7.Widget.RecyclerView.Adapter
    {
        private IEnumerable _itemsSource;

        public MvxRecyclerAdapter() : this(MvxAndroidBindingContext.Current)
        {
        }

        public MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
        {
            BindingContext = bindingContext;
        }

        public IMvxAndroidBindingContext BindingContext { get; internal set; }
        public int ItemTemplateId { get; set; }
        public ICommand ItemClick { get; set; }
        public ICommand ItemLongClick { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                // Setting the same collection again still unsubscribes, resubscribes and reloads
                // the list. MvvmCross's adapter skips a repeated set unless
                // ReloadOnAllItemsSourceSets is true.
                if (_itemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= OnItemsSourceCollectionChanged;
                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged changing)
                    changing.CollectionChanged += OnItemsSourceCollectionChanged;
                NotifyDataSetChanged();
            }
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            => Android.OS.Looper.MainLooper.Send(() => NotifyDataSetChanged(e));

        public virtual void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        public override int ItemCount => _itemsSource.Count();

        public virtual object GetItem(int position) => _itemsSource.ElementAt(position);

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext?.LayoutInflaterHolder);
            return new MvxRecyclerViewHolder(InflateViewForHolder(parent, viewType, itemBindingContext), itemBindingContext)
            {
                Click = ItemClick,
                LongClick = ItemLongClick
            };
        }

        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
            => bindingContext.BindingInflate(ItemTemplateId, parent, false);

        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
            => ((IMvxRecyclerViewHolder)holder).DataContext = GetItem(position);

        public override void OnViewRecycled(Android.Support.V7.Widget.RecyclerView.ViewHolder holder)
            => (holder as MvxRecyclerViewHolder)?.OnViewRecycled();
    }

    public class MvxRecyclerView : Android.Support.V7.Widget.RecyclerView
    {
        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetLayoutManager(new LinearLayoutManager(context));
            Adapter = new MvxRecyclerAdapter(MvxAndroidBindingContext.Current);
        }

        public MvxRecyclerView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>A new adapter takes over the items, template and commands of the one before.</summary>
        public new MvxRecyclerAdapter Adapter
        {
            get => GetAdapter() as MvxRecyclerAdapter;
            set
            {
                var old = Adapter;
                if (old != null && value != null)
                {
                    if (value.ItemTemplateId == 0)
                        value.ItemTemplateId = old.ItemTemplateId;
                    value.ItemClick = old.ItemClick;
                    value.ItemLongClick = old.ItemLongClick;
                    value.BindingContext = value.BindingContext ?? old.BindingContext;
                    value.ItemsSource = old.ItemsSource;
                    old.ItemsSource = null;
                }
                SetAdapter(value);
            }
        }

        public IEnumerable ItemsSource
        {
            get => Adapter.ItemsSource;
            set => Adapter.ItemsSource = value;
        }

        public int ItemTemplateId
        {
            get => Adapter.ItemTemplateId;
            set => Adapter.ItemTemplateId = value;
        }

        public ICommand ItemClick
        {
            get => Adapter.ItemClick;
            set
            {
                Adapter.ItemClick = value;
                Adapter.NotifyDataSetChanged();
            }
        }

        public ICommand ItemLongClick
        {
            get => Adapter.ItemLongClick;
            set => Adapter.ItemLongClick = value;
        }
    }
}

namespace MvvmCross.Binding.Droid.Views
{
    public interface IMvxListItemView
    {
        View Content { get; }
        object DataContext { get; set; }
    }

    /// <summary>An item's view, bound to it.</summary>
    public class MvxListItemView : FrameLayout, IMvxListItemView, IMvxBindingContextOwner
    {
        public MvxListItemView(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, int templateId) : base(context)
        {
            var bindingContext = new MvxAndroidBindingContext(context, layoutInflaterHolder, dataContext);
            BindingContext = bindingContext;
            Content = bindingContext.BindingInflate(templateId, this);
        }

        public IMvxBindingContext BindingContext { get; set; }
        public View Content { get; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }
    }

    public class MvxAdapter : BaseAdapter
    {
        private IEnumerable _itemsSource;
        private readonly Context _context;

        public MvxAdapter(Context context) : this(context, MvxAndroidBindingContext.Current)
        {
        }

        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
        {
            _context = context;
            BindingContext = bindingContext;
        }

        public MvxAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public IMvxAndroidBindingContext BindingContext { get; }
        public int ItemTemplateId { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                // As in the recycler adapter, this stub also reloads when the same collection is
                // set again, where MvvmCross skips it unless ReloadOnAllItemsSourceSets is true.
                if (_itemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= OnCollectionChanged;
                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged changing)
                    changing.CollectionChanged += OnCollectionChanged;
                NotifyDataSetChanged();
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            => Android.OS.Looper.MainLooper.Send(NotifyDataSetChanged);

        public override int Count => _itemsSource.Count();
        public object GetRawItem(int position) => _itemsSource.ElementAt(position);
        public override Java.Lang.Object GetItem(int position) => null;
        public override long GetItemId(int position) => position;

        /// <summary>
        /// convertView is ignored, so every call inflates and binds a new item view. MvvmCross's
        /// adapter reuses a convertView built from the same template and only rebinds its data
        /// context.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
            => (View)CreateBindableView(GetRawItem(position), ItemTemplateId);

        protected virtual IMvxListItemView CreateBindableView(object dataContext, int templateId)
            => new MvxListItemView(_context, BindingContext?.LayoutInflaterHolder, dataContext, templateId);
    }

    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Adapter = new MvxAdapter(context);
            base.ItemClick += (s, e) =>
            {
                var item = ((MvxAdapter)Adapter).GetRawItem(e.Position);
                if (ItemClickCommand?.CanExecute(item) == true)
                    ItemClickCommand.Execute(item);
            };
        }

        public new MvxAdapter Adapter
        {
            get => (MvxAdapter)base.Adapter;
            set
            {
                var old = (MvxAdapter)base.Adapter;
                if (old != null && value != null)
                {
                    if (value.ItemTemplateId == 0)
                        value.ItemTemplateId = old.ItemTemplateId;
                    value.ItemsSource = old.ItemsSource;
                    old.ItemsSource = null;
                }
                base.Adapter = value;
            }
        }

        public IEnumerable ItemsSource
        {
            get => Adapter.ItemsSource;
            set => Adapter.ItemsSource = value;
        }

        public int ItemTemplateId
        {
            get => Adapter.ItemTemplateId;
            set => Adapter.ItemTemplateId = value;
        }

        public new ICommand ItemClick
        {
            get => ItemClickCommand;
            set => ItemClickCommand = value;
        }

        private ICommand ItemClickCommand { get; set; }
    }
}
