// Stand-in for Android.Content: contexts, intents as data, broadcast receivers, the package
// manager and resources read from the app's own resource and asset folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        SingleTop = 0x20000000
    }

    public interface IDialogInterface
    {
        void Dismiss();
        void Cancel();
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string DownloadService = "download";
        public const string AudioService = "audio";
        public const string WifiService = "wifi";
        public const string NotificationService = "notification";
        public const string ConnectivityService = "connectivity";
        public const string LayoutInflaterService = "layout_inflater";

        public virtual Resources Resources => ActivityThread.Resources;
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual string PackageName => ActivityThread.PackageName;
        public virtual PackageManager PackageManager => ActivityThread.PackageManager;
        public virtual Context ApplicationContext => Application.Context;
        public virtual AssetManager Assets => ActivityThread.Assets;
        public virtual Resources.Theme Theme => new Resources.Theme();
        public virtual Java.IO.File FilesDir => ActivityThread.AppDir("files");
        public virtual Java.IO.File CacheDir => ActivityThread.AppDir("cache");
        public virtual Java.IO.File GetExternalFilesDir(string type) => ActivityThread.ExternalDir(type);
        public virtual Java.IO.File GetDatabasePath(string name) => new Java.IO.File(Path.Combine(ActivityThread.AppDir("databases").Path, name));
        public virtual object GetSystemService(string name) => ActivityThread.GetSystemService(name);
        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(intent, this as Activity);
        public virtual ComponentName StartService(Intent intent) => ActivityThread.StartService(intent);
        public virtual bool StopService(Intent intent) => ActivityThread.StopService(intent);
        public virtual void SendBroadcast(Intent intent) => ActivityThread.SendBroadcast(intent);
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => ActivityThread.RegisterReceiver(receiver, filter);
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => ActivityThread.UnregisterReceiver(receiver);
        public string GetString(int resId) => Resources.GetString(resId);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
        public string ClassName => Java.Lang.Class.FromType(Type).Name;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ExtraText = "android.intent.extra.TEXT";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(type);
        }

        public Intent(Intent other)
        {
            Action = other.Action;
            Data = other.Data;
            Type = other.Type;
            Package = other.Package;
            Flags = other.Flags;
            Component = other.Component;
            Extras = new Bundle(other.Extras);
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public string Package { get; set; }
        public ActivityFlags Flags { get; set; }
        public ComponentName Component { get; set; }
        public Bundle Extras { get; private set; } = new Bundle();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetPackage(string package) { Package = package; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetClass(Context context, Type type) { Component = new ComponentName(type); return this; }

        public Intent PutExtra(string name, string value) { Extras.PutString(name, value); return this; }
        public Intent PutExtra(string name, int value) { Extras.PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { Extras.PutLong(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Extras.PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { Extras.PutBundle(name, value); return this; }
        public Intent PutExtras(Bundle extras) { foreach (var key in extras.KeySet()) Extras.Put(key, extras.Get(key)); return this; }

        public bool HasExtra(string name) => Extras.ContainsKey(name);
        public string GetStringExtra(string name) => Extras.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => Extras.GetLong(name, defaultValue);
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);
        public Bundle GetBundleExtra(string name) => Extras.GetBundle(name);

        /// <summary>
        /// This stub gives back the target itself, so the result's Action is the target's own.
        /// Android wraps the target in a new intent whose action is ACTION_CHOOSER.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Actions.Add(action);
        }

        public List<string> Actions { get; } = new List<string>();
        public void AddAction(string action) => Actions.Add(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver()
        {
        }

        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }

        /// <summary>The packages on the device: this app, and those the device has installed.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
            => ActivityThread.InstalledPackages.FirstOrDefault(p => p.PackageName == packageName)
               ?? throw new NameNotFoundException(packageName);
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
    }

    public class AssetManager : Java.Lang.Object
    {
        private readonly string _root;

        public AssetManager(string root)
        {
            _root = root;
        }

        /// <summary>
        /// A missing asset throws .NET's System.IO.FileNotFoundException here, not the
        /// Java.IO.FileNotFoundException that Xamarin.Android's AssetManager.Open throws.
        /// </summary>
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(_root, fileName));
    }

    /// <summary>The app's resources: its Resource class for ids, its folders for values, layouts and menus.</summary>
    public class Resources : Java.Lang.Object
    {
        private readonly Type _resourceClass;
        private readonly string _root;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public class Theme : Java.Lang.Object
        {
            /// <summary>
            /// This is always false in this stub, so no theme attribute ever resolves. Android
            /// fills outValue and returns true for an attribute the theme defines.
            /// </summary>
            public bool ResolveAttribute(int resid, Android.Util.TypedValue outValue, bool resolveRefs) => false;
        }

        public Resources(Type resourceClass, string root)
        {
            _resourceClass = resourceClass;
            _root = root;
            var values = Path.Combine(root, "values");
            if (Directory.Exists(values))
                foreach (var file in Directory.GetFiles(values, "*.xml"))
                    foreach (var element in XDocument.Load(file).Root.Elements())
                        if (element.Attribute("name") != null)
                            _values[element.Name.LocalName + "/" + element.Attribute("name").Value] = element.Value;
        }

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
        public Configuration Configuration { get; } = new Configuration();

        /// <summary>The Resource class's nested class for a resource type: anim is Animation, dimen Dimension.</summary>
        private static bool Holds(Type nested, string type)
            => string.Equals(nested.Name, type switch { "anim" => "Animation", "dimen" => "Dimension", "attr" => "Attribute", "bool" => "Boolean", _ => type },
                StringComparison.OrdinalIgnoreCase);

        /// <summary>The name a resource id has in the app's Resource class, for a type such as "layout".</summary>
        public string GetResourceEntryName(int id, string type)
        {
            var names = _resourceClass?.GetNestedTypes().Where(t => Holds(t, type))
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .Where(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id).Select(f => f.Name).ToList() ?? new List<string>();
            return names.FirstOrDefault(n => FindFile(type, n) != null) ?? names.FirstOrDefault();
        }

        /// <summary>
        /// An id found in no nested class gives null here, whereas Android throws
        /// Resources.NotFoundException.
        /// </summary>
        public string GetResourceEntryName(int id)
            => _resourceClass?.GetNestedTypes().SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id)?.Name;

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var field = _resourceClass?.GetNestedTypes().FirstOrDefault(t => Holds(t, defType))
                ?.GetField(name, BindingFlags.Public | BindingFlags.Static);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        /// <summary>The file of a resource such as layout/MadahanLayout, by its name in any letter case.</summary>
        public string FindFile(string type, string name)
        {
            var folder = Path.Combine(_root, type);
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                : null;
        }

        public XElement GetXml(string type, int id)
        {
            var name = GetResourceEntryName(id, type);
            var file = name == null ? null : FindFile(type, name);
            if (file == null)
                throw new NotFoundException($"{type} resource 0x{id:x} ({name}) is not in the app's resources");
            return XDocument.Load(file).Root;
        }

        public string GetString(int id) => Value("string", GetResourceEntryName(id, "string"));

        public Android.Graphics.Color GetColor(int id) => Android.Graphics.Color.ParseColor(Value("color", GetResourceEntryName(id, "color")));

        /// <summary>
        /// The unit is dropped and no density is applied, so "16dp", "16sp" and "16px" all give 16.
        /// Android scales dp and sp by the display density.
        /// </summary>
        public float GetDimension(int id) => float.Parse(new string(Value("dimen", GetResourceEntryName(id, "dimen")).TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()),
            System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Density is applied whatever the unit: "16px" at Density 2 gives 32 here, where Android's
        /// getDimensionPixelOffset gives 16.
        /// </summary>
        public int GetDimensionPixelOffset(int id) => (int)(GetDimension(id) * DisplayMetrics.Density);

        /// <summary>An animation list's drawable for such a file, else the picture, by name.</summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            var name = GetResourceEntryName(id, "drawable");
            var file = name == null ? null : FindFile("drawable", name);
            if (file != null && file.EndsWith(".xml") && XDocument.Load(file).Root.Name.LocalName == "animation-list")
                return new Android.Graphics.Drawables.AnimationDrawable();
            // An id with no known name or file still gives a BitmapDrawable here, with Name null
            // or the field name. Android throws Resources.NotFoundException for an id it doesn't
            // have.
            return new Android.Graphics.Drawables.BitmapDrawable { Name = name };
        }

        /// <summary>A value of values/*.xml, such as "@string/app_name" or ("string", "app_name").</summary>
        public string Value(string type, string name)
        {
            if (name == null || !_values.TryGetValue(type + "/" + name, out var value))
                throw new NotFoundException($"{type}/{name}");
            return value.StartsWith("@") ? Resolve(value) : value;
        }

        public string Resolve(string reference)
        {
            if (reference == null || !reference.StartsWith("@") || reference.StartsWith("@+id") || reference.StartsWith("@id"))
                return reference;
            var parts = reference.Substring(1).Split('/');
            return parts.Length == 2 && _values.ContainsKey(parts[0] + "/" + parts[1]) ? Value(parts[0], parts[1]) : reference;
        }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}
