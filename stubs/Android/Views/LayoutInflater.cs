// Stand-in for Android.Views.LayoutInflater and menus: views built from the app's layout and menu
// files, with the framework's own attributes (id, text, hint, visibility, enabled, checked) applied.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    /// <summary>The attributes of one element of a layout file.</summary>
    public class XmlAttributeSet : Java.Lang.Object, IAttributeSet
    {
        public XmlAttributeSet(XElement element)
        {
            Element = element;
        }

        public XElement Element { get; }

        /// <summary>The attribute's value by its local name, in the namespace given or (when null) any.</summary>
        public string GetAttributeValue(string namespaceUri, string name)
            => Element.Attributes().FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;
    }

    public class LayoutInflater : Java.Lang.Object
    {
        public const string AndroidNamespace = "http://schemas.android.com/apk/res/android";
        private static readonly ConcurrentDictionary<string, Type> Types = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>Resolves a layout element's name to a view type before the built-in lookup; set by the app's view framework.</summary>
        public static Func<string, Type> ViewTypeResolver { get; set; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflate(resource, root, attachToRoot, null);

        /// <summary>Inflates the layout, telling <paramref name="onViewCreated"/> of each view and its attributes.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot, Action<View, IAttributeSet> onViewCreated)
        {
            var element = Context.Resources.GetXml("layout", resource);
            // A merge layout is inflated straight into root even when root is null or attachToRoot
            // is false; Android throws an InflateException in those cases.
            if (element.Name.LocalName == "merge")
            {
                InflateChildren(element, root, onViewCreated);
                return root;
            }
            var view = CreateTree(element, onViewCreated);
            // With a root but attachToRoot false, the view is returned without layout parameters
            // taken from root, whereas Android generates them from root.
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        private View CreateTree(XElement element, Action<View, IAttributeSet> onViewCreated)
        {
            if (element.Name.LocalName == "include")
            {
                var layout = element.Attribute("layout").Value.Split('/').Last();
                var included = CreateTree(Context.Resources.GetXml("layout", Context.Resources.GetIdentifier(layout, "layout", null)), onViewCreated);
                var id = element.Attribute(XName.Get("id", AndroidNamespace));
                if (id != null)
                    included.Id = IdOf(id.Value);
                return included;
            }
            var attributes = new XmlAttributeSet(element);
            var view = CreateView(element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName, attributes);
            ApplyAttributes(view, element);
            if (view is ViewGroup group)
                InflateChildren(element, group, onViewCreated);
            view.PerformFinishInflate();
            onViewCreated?.Invoke(view, attributes);
            return view;
        }

        private void InflateChildren(XElement element, ViewGroup parent, Action<View, IAttributeSet> onViewCreated)
        {
            // requestFocus elements are dropped without effect; Android gives their parent focus.
            foreach (var child in element.Elements().Where(e => e.Name.LocalName != "requestFocus"))
                parent.AddView(CreateTree(child, onViewCreated));
        }

        private View CreateView(string name, IAttributeSet attributes)
        {
            var type = ViewTypeResolver?.Invoke(name) ?? Types.GetOrAdd(name, FindType)
                       ?? throw new InflateException($"Binary XML: Error inflating class {name}");
            var withAttributes = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            return withAttributes != null
                ? (View)withAttributes.Invoke(new object[] { Context, attributes })
                : (View)Activator.CreateInstance(type, Context);
        }

        private static Type FindType(string name)
        {
            var candidates = name.Contains('.')
                ? new[] { name }
                : new[] { "Android.Widget." + name, "Android.Views." + name };
            var types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).Where(t => typeof(View).IsAssignableFrom(t)).ToList();
            return types.FirstOrDefault(t => candidates.Any(c => string.Equals(t.FullName, c, StringComparison.OrdinalIgnoreCase)))
                   ?? types.FirstOrDefault(t => string.Equals(t.GetCustomAttribute<Android.Runtime.RegisterAttribute>()?.Name?.Replace('/', '.'), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The id of "@+id/name", "@id/name" or "@android:id/name".</summary>
        public int IdOf(string reference)
        {
            var name = reference.Split('/').Last();
            if (reference.StartsWith("@android:"))
                return (int)(typeof(Android.Resource.Id).GetField(char.ToUpperInvariant(name[0]) + name.Substring(1))?.GetValue(null) ?? -1);
            var id = Context.Resources.GetIdentifier(name, "id", null);
            return id == 0 ? -1 : id;
        }

        /// <summary>
        /// Only the attributes below are read; Android's views apply every attribute they define,
        /// such as sizes, margins and colours.
        /// </summary>
        private void ApplyAttributes(View view, XElement element)
        {
            string Attr(string name) => (string)element.Attribute(XName.Get(name, AndroidNamespace));
            if (Attr("id") != null)
                view.Id = IdOf(Attr("id"));
            switch (Attr("visibility"))
            {
                case "gone": view.Visibility = ViewStates.Gone; break;
                case "invisible": view.Visibility = ViewStates.Invisible; break;
            }
            if (Attr("enabled") == "false")
                view.Enabled = false;
            if (Attr("contentDescription") != null)
                view.ContentDescription = Context.Resources.Resolve(Attr("contentDescription"));
            if (view is Android.Widget.TextView text)
            {
                if (Attr("text") != null)
                    text.Text = Context.Resources.Resolve(Attr("text"));
                if (Attr("hint") != null)
                    text.Hint = Context.Resources.Resolve(Attr("hint"));
            }
            if (view is Android.Widget.CompoundButton compound && Attr("checked") == "true")
                compound.Checked = true;
            if (view is Android.Widget.ImageView image && Attr("src") != null)
                image.DrawableName = Attr("src").Split('/').Last();
        }
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message)
        {
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
        View ActionView { get; set; }
        bool IsActionViewExpanded { get; }
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        IMenuItem FindItem(int id);
        void Clear();
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; set; }
        public string TitleFormatted { get; set; }
        public bool IsVisible { get; private set; } = true;
        public View ActionView { get; set; }
        public bool IsActionViewExpanded { get; set; }

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }
    }

    public class Menu : Java.Lang.Object, IMenu
    {
        private readonly List<MenuItem> _items = new List<MenuItem>();

        public Menu(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public int Size() => _items.Count;
        public IMenuItem GetItem(int index) => _items[index];
        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);
        public void Clear() => _items.Clear();
        internal void Add(MenuItem item)
        {
            // An item whose id is already in the menu replaces the old one here; Android's menus
            // keep both items.
            _items.RemoveAll(i => i.ItemId == item.ItemId);
            _items.Add(item);
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        /// <summary>Adds the menu file's items; an item's action view class is created with it.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            var inflater = new LayoutInflater(_context);
            foreach (var item in _context.Resources.GetXml("menu", menuRes).Elements().Where(e => e.Name.LocalName == "item"))
            {
                string Attr(string name) => item.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
                var actionViewClass = Attr("actionViewClass");
                var view = actionViewClass == null ? null
                    : (View)Activator.CreateInstance(AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                        .First(t => string.Equals(t.FullName, actionViewClass, StringComparison.OrdinalIgnoreCase)), _context);
                ((Menu)menu).Add(new MenuItem
                {
                    ItemId = inflater.IdOf(Attr("id")),
                    TitleFormatted = _context.Resources.Resolve(Attr("title")),
                    ActionView = view
                });
            }
        }
    }
}
