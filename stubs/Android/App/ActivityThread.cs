// Stand-in for the Android device's app runtime: it installs the app (its manifest, resources and
// assets), runs activities with their lifecycles and back stack, services and broadcasts on the
// main looper, and keeps what the app shows besides activities (dialogs, toasts, snack bars,
// notifications, intents handed to other apps).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    public static class ActivityThread
    {
        private static readonly Dictionary<Type, Service> RunningServices = new Dictionary<Type, Service>();
        private static readonly List<Tuple<BroadcastReceiver, IntentFilter>> Receivers = new List<Tuple<BroadcastReceiver, IntentFilter>>();
        private static readonly Dictionary<string, object> SystemServices = new Dictionary<string, object>();

        public static Assembly AppAssembly { get; private set; }
        public static string PackageName { get; private set; }
        public static Resources Resources { get; private set; }
        public static AssetManager Assets { get; private set; }
        public static PackageManager PackageManager { get; } = new PackageManager();
        public static List<PackageInfo> InstalledPackages { get; } = new List<PackageInfo>();
        public static Looper MainLooper => Looper.MainLooper;

        /// <summary>The activities, the top one last.</summary>
        public static List<Activity> Activities { get; } = new List<Activity>();
        public static Activity TopActivity => Activities.LastOrDefault();
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();
        /// <summary>The dialogs over the top activity's window (those of activities behind it are hidden with them).</summary>
        public static IEnumerable<Dialog> ShownDialogs => Dialogs.Where(d => !(d.Context is Activity owner) || owner == TopActivity);
        public static List<string> Toasts { get; } = new List<string>();
        public static List<Notification> Notifications { get; } = new List<Notification>();
        /// <summary>Intents the device handed to other apps (a browser for web addresses).</summary>
        public static List<Intent> ExternalIntents { get; } = new List<Intent>();

        /// <summary>Raised on the main thread whenever something the user sees may have changed.</summary>
        public static event EventHandler ScreenChanged;

        internal static void NotifyScreenChanged() => ScreenChanged?.Invoke(null, EventArgs.Empty);

        /// <summary>
        /// Installs the app: its assembly, and its package folder with AndroidManifest.xml,
        /// Resources/ and Assets/. The app's Application class, if any, is created and started.
        /// </summary>
        public static void Install(Assembly appAssembly, string packageDir)
        {
            AppAssembly = appAssembly;
            var manifest = XDocument.Load(Path.Combine(packageDir, "AndroidManifest.xml")).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            PackageName = (string)manifest.Attribute("package");
            InstalledPackages.Clear();
            InstalledPackages.Add(new PackageInfo
            {
                PackageName = PackageName,
                VersionName = (string)manifest.Attribute(android + "versionName"),
                VersionCode = (int?)manifest.Attribute(android + "versionCode") ?? 1
            });
            var designer = appAssembly.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>();
            var resourceClass = designer != null ? appAssembly.GetType(designer.FullName) : null;
            Android.Runtime.ResourceIdManager.ApplicationResource = resourceClass;
            Resources = new Resources(resourceClass, Path.Combine(packageDir, "Resources"));
            Assets = new AssetManager(Path.Combine(packageDir, "Assets"));
            var applicationType = appAssembly.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
            MainLooper.Send(() =>
            {
                var application = applicationType != null ? (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer) : new Application();
                Application.Context = application;
                application.OnCreate();
            });
        }

        public static Type MainLauncher => AppAssembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

        internal static Java.IO.File AppDir(string name)
        {
            var dir = Path.Combine(Android.OS.Environment.DataRoot, "data", PackageName ?? "app", name);
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        internal static Java.IO.File ExternalDir(string type)
        {
            var dir = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "Android", "data", PackageName ?? "app", "files", type ?? string.Empty);
            Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        internal static object GetSystemService(string name)
        {
            lock (SystemServices)
            {
                if (!SystemServices.TryGetValue(name, out var service))
                {
                    switch (name)
                    {
                        case Context.DownloadService: service = new DownloadManager(); break;
                        case Context.NotificationService: service = new NotificationManager(); break;
                        case Context.AudioService: service = new Android.Media.AudioManager(); break;
                        case Context.WifiService: service = new Android.Net.Wifi.WifiManager(); break;
                        case Context.LayoutInflaterService: return new Android.Views.LayoutInflater(Application.Context);
                        default: return null;
                    }
                    SystemServices[name] = service;
                }
                return service;
            }
        }

        private static void OnMain(Action action)
        {
            if (MainLooper.IsCurrentThread)
                action();
            else
                MainLooper.Post(action);
        }

        internal static void StartActivity(Intent intent, Activity from)
        {
            var type = intent.Component?.Type;
            if (type == null)
            {
                var scheme = intent.Data?.Scheme;
                if (intent.Package == null && (scheme == "http" || scheme == "https") && intent.Action == Intent.ActionView)
                {
                    ExternalIntents.Add(intent);
                    OnMain(NotifyScreenChanged);
                    return;
                }
                if (intent.Package != null && InstalledPackages.Any(p => p.PackageName == intent.Package && p.PackageName != PackageName))
                {
                    ExternalIntents.Add(intent);
                    return;
                }
                // Implicit intents other than web views and other installed packages throw here,
                // unlike a device, which resolves them against intent filters.
                throw new ActivityNotFoundException($"No Activity found to handle Intent {{ act={intent.Action} dat={intent.Data} pkg={intent.Package} }}");
            }
            // Intent flags are never read, so a launch always pushes a new activity on top, unlike
            // Android, which honours flags such as clearing the task or reusing the top.
            OnMain(() => Launch(type, intent));
        }

        private static void Launch(Type type, Intent intent)
        {
            var previous = TopActivity;
            previous?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            Activities.Add(activity);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformPostCreate(null);
            activity.PerformResume();
            if (previous != null)
            {
                previous.PerformStop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                    Destroy(previous);
            }
            NotifyScreenChanged();
        }

        internal static void Finish(Activity activity)
        {
            OnMain(() =>
            {
                if (!Activities.Contains(activity) || activity.IsFinishing)
                    return;
                activity.IsFinishing = true;
                var wasTop = activity == TopActivity;
                if (wasTop)
                    activity.PerformPause();
                Activities.Remove(activity);
                if (wasTop && TopActivity != null)
                {
                    TopActivity.PerformStart();
                    TopActivity.PerformResume();
                }
                activity.PerformStop();
                activity.PerformDestroy();
                Dialogs.RemoveAll(d => d.Context == activity);
                NotifyScreenChanged();
            });
        }

        private static void Destroy(Activity activity)
        {
            activity.IsFinishing = true;
            Activities.Remove(activity);
            activity.PerformDestroy();
            Dialogs.RemoveAll(d => d.Context == activity);
        }

        internal static ComponentName StartService(Intent intent)
        {
            var type = intent.Component?.Type ?? throw new ArgumentException("implicit service intent");
            OnMain(() =>
            {
                if (!RunningServices.TryGetValue(type, out var service))
                {
                    service = (Service)Activator.CreateInstance(type);
                    RunningServices[type] = service;
                    service.OnCreate();
                }
                // The start flags are always 0 and the start id always 1, unlike Android, which
                // gives each start request a new increasing id.
                service.OnStartCommand(intent, 0, 1);
                NotifyScreenChanged();
            });
            return intent.Component;
        }

        internal static bool StopService(Intent intent)
        {
            var type = intent.Component?.Type;
            if (type == null || !RunningServices.ContainsKey(type))
                return false;
            StopService(RunningServices[type]);
            return true;
        }

        internal static void StopService(Service service)
        {
            OnMain(() =>
            {
                if (RunningServices.Remove(service.GetType()))
                    service.OnDestroy();
            });
        }

        internal static void SendBroadcast(Intent intent)
        {
            OnMain(() =>
            {
                var manifestReceivers = AppAssembly.GetTypes()
                    .Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && t.GetCustomAttribute<BroadcastReceiverAttribute>() != null
                                && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)))
                    .Select(t => (BroadcastReceiver)Activator.CreateInstance(t));
                // Receivers match on the action alone; categories and data in the filter are not
                // checked, unlike Android's filter matching.
                var registered = Receivers.Where(r => r.Item2.Actions.Contains(intent.Action)).Select(r => r.Item1).ToList();
                foreach (var receiver in manifestReceivers.Concat(registered))
                    receiver.OnReceive(Application.Context, intent);
            });
        }

        /// <summary>
        /// This always returns null, unlike Android, which returns the current sticky broadcast
        /// matching the filter.
        /// </summary>
        internal static Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Receivers) Receivers.Add(Tuple.Create(receiver, filter));
            return null;
        }

        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers) Receivers.RemoveAll(r => r.Item1 == receiver);
        }
    }

    public class ActivityNotFoundException : Java.Lang.Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class Application : ContextWrapper
    {
        public Application()
        {
        }

        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public static Context Context { get; internal set; }

        public virtual void OnCreate()
        {
        }
    }

    /// <summary>
    /// Drives the device as a test or launcher does: installs and launches the app, runs work on the
    /// main thread, waits for it to settle, and presses back.
    /// </summary>
    public static class Instrumentation
    {
        /// <summary>Installs the app and starts its launcher activity, as tapping its icon does.</summary>
        public static void Launch(Assembly appAssembly, string packageDir)
        {
            ActivityThread.Install(appAssembly, packageDir);
            ActivityThread.StartActivity(new Intent(Application.Context, ActivityThread.MainLauncher), null);
        }

        public static void RunOnMainSync(Action action) => Looper.MainLooper.Send(action);

        /// <summary>Waits until the main thread has had nothing to do for the quiet period, or the timeout passes.</summary>
        public static bool WaitForIdleSync(int quietMillis = 300, int timeoutMillis = 15000)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            var quietSince = watch.ElapsedMilliseconds;
            while (watch.ElapsedMilliseconds < timeoutMillis)
            {
                System.Threading.Thread.Sleep(20);
                if (!Looper.MainLooper.IsIdle)
                    quietSince = watch.ElapsedMilliseconds;
                else if (watch.ElapsedMilliseconds - quietSince >= quietMillis)
                    return true;
            }
            return false;
        }

        /// <summary>The back key: an open dialog is cancelled, else the top activity handles it.</summary>
        public static void PressBack() => RunOnMainSync(() =>
        {
            var dialog = ActivityThread.ShownDialogs.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Cancelable)
                    dialog.Cancel();
                return;
            }
            ActivityThread.TopActivity?.OnBackPressed();
        });
    }
}
