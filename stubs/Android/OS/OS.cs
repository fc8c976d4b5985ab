// Stand-in for Android.OS: bundles, the build's version, and the main looper: one thread running
// posted work in order, with a synchronization context so awaits on it come back to it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle other)
        {
            foreach (var pair in other._values)
                _values[pair.Key] = pair.Value;
        }

        public ICollection<string> KeySet() => _values.Keys;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public void Remove(string key) => _values.Remove(key);
        public object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;
        internal void Put(string key, object value) => _values[key] = value;

        public void PutString(string key, string value) => Put(key, value);
        public string GetString(string key) => Get(key) as string;
        public string GetString(string key, string defaultValue) => Get(key) as string ?? defaultValue;
        public void PutInt(string key, int value) => Put(key, value);
        public int GetInt(string key, int defaultValue = 0) => Get(key) is int value ? value : defaultValue;
        public void PutLong(string key, long value) => Put(key, value);
        public long GetLong(string key, long defaultValue = 0) => Get(key) is long value ? value : defaultValue;
        public void PutBoolean(string key, bool value) => Put(key, value);
        public bool GetBoolean(string key, bool defaultValue = false) => Get(key) is bool value ? value : defaultValue;
        public void PutBundle(string key, Bundle value) => Put(key, value);
        public Bundle GetBundle(string key) => Get(key) as Bundle;
    }

    public enum BuildVersionCodes
    {
        JellyBeanMr1 = 17,
        Lollipop = 21,
        M = 23
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device's API level.</summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
        }

        /// <summary>
        /// The machine name here, not the device model Android reports.
        /// </summary>
        public static string Model => System.Environment.MachineName;
    }

    public interface IBinder
    {
    }

    public enum WakeLockFlags
    {
        Partial = 1
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";

        /// <summary>The device's shared storage, under its data folder.</summary>
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(DataRoot, "sdcard"));

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(System.IO.Path.Combine(ExternalStorageDirectory.Path, type));

        public static string DataRoot => System.Environment.GetEnvironmentVariable("ANDROID_DATA")
                                         ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-data");
    }

    /// <summary>A thread that runs the work posted to it in order, the main one being the UI thread.</summary>
    public sealed class Looper
    {
        /// <summary>
        /// Only the main looper exists in this stub; Android lets any thread prepare its own.
        /// </summary>
        private static readonly Lazy<Looper> Main = new Lazy<Looper>(() => new Looper("main"));
        [ThreadStatic] private static Looper _current;

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private int _pending;

        private Looper(string name)
        {
            Thread = new Thread(Loop) { Name = name, IsBackground = true };
            Context = new LooperSynchronizationContext(this);
            Thread.Start();
        }

        public static Looper MainLooper => Main.Value;

        public static Looper MyLooper() => _current;

        public Thread Thread { get; }

        public SynchronizationContext Context { get; }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        /// <summary>True when nothing is waiting to run here.</summary>
        public bool IsIdle => Volatile.Read(ref _pending) == 0;

        /// <summary>What went wrong in work run here; a device would stop the app, this one keeps it.</summary>
        public static ConcurrentQueue<System.Exception> UnhandledExceptions { get; } = new ConcurrentQueue<System.Exception>();

        public void Post(Action action, long delayMillis = 0)
        {
            Interlocked.Increment(ref _pending);
            if (delayMillis <= 0)
            {
                _queue.Add(action);
                return;
            }
            System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => _queue.Add(action));
        }

        /// <summary>Runs the action here and waits for it, or runs it at once when already here.</summary>
        public void Send(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            System.Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (System.Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        private void Loop()
        {
            _current = this;
            SynchronizationContext.SetSynchronizationContext(Context);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (System.Exception ex)
                {
                    UnhandledExceptions.Enqueue(ex);
                    Console.Error.WriteLine($"[android] unhandled on {Thread.Name}: {ex}");
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _looper.Send(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler : Java.Lang.Object
    {
        private readonly Looper _looper;

        /// <summary>
        /// A thread without a looper falls back to the main one here; Android's Handler() throws on
        /// such a thread instead.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        /// <summary>
        /// Always true here; Android returns false when the looper is quitting.
        /// </summary>
        public bool Post(Action action)
        {
            _looper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Post(action, delayMillis);
            return true;
        }
    }
}
