// Stand-in for Akavache: the blob caches the app calls (BlobCache.LocalMachine, BlobCache.Secure),
// storing JSON entries with optional expiry, in memory or in a file under the device's data folder
// (ANDROID_DATA, else the temp folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Akavache
{
    public interface IBlobCache : IDisposable
    {
        IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);
        IObservable<T> GetObject<T>(string key);
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> Vacuum();
    }

    public interface ISecureBlobCache : IBlobCache
    {
    }

    public class LoginInfo
    {
        public LoginInfo(string username, string password)
        {
            UserName = username;
            Password = password;
        }

        public string UserName { get; }
        public string Password { get; }
    }

    public class InMemoryBlobCache : ISecureBlobCache
    {
        private sealed class Entry
        {
            public string Json { get; set; }
            public DateTimeOffset? Expiration { get; set; }
        }

        private readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            lock (_entries)
            {
                _entries[key] = new Entry { Json = JsonConvert.SerializeObject(value), Expiration = absoluteExpiration };
                Save(_entries);
            }
            return Observable.Return(Unit.Default);
        }

        public IObservable<T> GetObject<T>(string key)
        {
            lock (_entries)
            {
                Entry entry;
                if (!_entries.TryGetValue(key, out entry) || entry.Expiration <= DateTimeOffset.Now)
                    return Observable.Throw<T>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."));
                return Observable.Return(JsonConvert.DeserializeObject<T>(entry.Json));
            }
        }

        public IObservable<Unit> Invalidate(string key)
        {
            lock (_entries)
            {
                _entries.Remove(key);
                Save(_entries);
            }
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> Vacuum()
        {
            lock (_entries)
            {
                foreach (var key in new List<string>(_entries.Keys))
                    if (_entries[key].Expiration <= DateTimeOffset.Now)
                        _entries.Remove(key);
                Save(_entries);
            }
            return Observable.Return(Unit.Default);
        }

        public void Dispose()
        {
        }

        protected void Load(string path)
        {
            if (File.Exists(path))
                foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(path)))
                    _entries[pair.Key] = pair.Value;
        }

        protected virtual void Save(object entries)
        {
        }
    }
}

namespace Akavache.Sqlite3
{
    /// <summary>A blob cache kept in one file, as Akavache keeps it in its SQLite database.</summary>
    public class SQLitePersistentBlobCache : InMemoryBlobCache
    {
        private readonly string _databaseFile;

        /// <summary>
        /// The scheduler is ignored, so every call runs at once on the caller's thread and returns
        /// an already completed observable.
        /// </summary>
        public SQLitePersistentBlobCache(string databaseFile, IScheduler scheduler = null)
        {
            _databaseFile = databaseFile;
            Directory.CreateDirectory(Path.GetDirectoryName(databaseFile));
            Load(databaseFile);
        }

        /// <summary>
        /// Each change rewrites the whole table as one JSON file, not as rows in a SQLite database
        /// as in Akavache.
        /// </summary>
        protected override void Save(object entries) => File.WriteAllText(_databaseFile, JsonConvert.SerializeObject(entries));
    }

    public class SQLiteEncryptedBlobCache : SQLitePersistentBlobCache
    {
        /// <summary>
        /// The encryption provider is ignored, so entries go to disk as plain JSON through the base
        /// class, unlike Akavache's encrypted cache, which encrypts what it stores.
        /// </summary>
        public SQLiteEncryptedBlobCache(string databaseFile, object encryptionProvider = null, IScheduler scheduler = null)
            : base(databaseFile, scheduler)
        {
        }
    }
}

namespace Akavache
{
    using Akavache.Sqlite3;

    public static class BlobCache
    {
        private static IBlobCache _localMachine;
        private static ISecureBlobCache _secure;

        public static string ApplicationName { get; set; } = "Akavache";

        private static string CacheFile(string name) => Path.Combine(
            Environment.GetEnvironmentVariable("ANDROID_DATA") ?? Path.Combine(Path.GetTempPath(), "android-data"),
            "data", ApplicationName, "cache", name);

        public static IBlobCache LocalMachine
        {
            get => _localMachine ?? (_localMachine = new SQLitePersistentBlobCache(CacheFile("blobs.db")));
            set => _localMachine = value;
        }

        public static ISecureBlobCache Secure
        {
            get => _secure ?? (_secure = new SQLiteEncryptedBlobCache(CacheFile("secret.db")));
            set => _secure = value;
        }
    }

    public static class LoginExtensions
    {
        public static IObservable<Unit> SaveLogin(this ISecureBlobCache blobCache, string user, string password,
            string host = "default", DateTimeOffset? absoluteExpiration = null)
            => blobCache.InsertObject("login:" + host, new[] { user, password }, absoluteExpiration);

        public static IObservable<LoginInfo> GetLoginAsync(this ISecureBlobCache blobCache, string host = "default")
            => blobCache.GetObject<string[]>("login:" + host).Select(x => new LoginInfo(x[0], x[1]));

        public static IObservable<Unit> EraseLogin(this ISecureBlobCache blobCache, string host = "default")
            => blobCache.Invalidate("login:" + host);
    }
}
