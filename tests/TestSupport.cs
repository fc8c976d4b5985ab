/*
 * Builds the environment the tests share. It provides app values with folders under a temporary
 * root, a freshly initialised MvvmCross container and the server started once for the run. It also
 * provides per-test SQLite databases, scripted dialogs, a recording view dispatcher, an in-memory
 * store and a version manager that reads the installed code from a property. TestData.Reset and
 * TestApp rebuild the container, so a test must call one of them before building anything that
 * resolves services in its constructor. Parallel runs are disabled because the container, the blob
 * caches and the ZAKERAN_SERVER and ANDROID_DATA variables are process-wide.
 */
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Peltetix.Cross.Shared.Enums;
using Syberex.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zakeran.Tests
{
    /// <summary>The app's values for the eulogies app, with this machine's folders.</summary>
    public class TestZakeranValues : ZakeranValuesBase
    {
        /// <summary>
        /// Root is the only folder input and every path the app asks for lies under it; appId
        /// defaults to 3.
        /// </summary>
        public TestZakeranValues(string root, int appId = 3)
        {
            Root = root;
            AppId = appId;
        }

        public string Root { get; }
        public override string AppDownloadsPath => System.IO.Path.Combine(Root, "downloads");
        public override int AppId { get; }
        public override string BazaarAppPageUrl => "https://store.example/app";
        public override string DatabasesPathBase => System.IO.Path.Combine(Root, "databases");
        public override string DeviceId => "test-device";
        public override string FullVersionSku => "premium_full";
        public override string PackageName => "com.example.zakeran";
        public override Platforms Platform => Platforms.Android;
        public override string TempDownloadsPath => System.IO.Path.Combine(Root, "temp");
        public override float VersionCode => 12;
        public override string[] GetPkSegments() => new string[0];
    }

    public static class TestIoC
    {
        /// <summary>A fresh container holding the app's values, as Setup's first chance leaves it.</summary>
        public static TestZakeranValues Reset(int appId = 3)
        {
            // Initialize replaces the singleton container, dropping whatever earlier tests
            // registered.
            MvxSimpleIoCContainer.Initialize();
            // A new GUID folder on each call keeps the databases and downloads of one reset apart
            // from the next.
            var values = new TestZakeranValues(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zakeran-tests", System.Guid.NewGuid().ToString("N")), appId);
            // The same object is registered under both interfaces, so app-specific and shared code
            // read identical values.
            Mvx.RegisterSingleton<IAppSpecificValues>(values);
            Mvx.RegisterSingleton<Peltetix.Cross.Shared.Contracts.IPeltetixAppGlobals>(values);
            return values;
        }
    }
}

namespace Zakeran.Tests
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// The back end's stand-in, started once for the test run; the app's clients reach it through
    /// the ZAKERAN_SERVER setting, and the device's data folder is a fresh temporary one.
    /// </summary>
    public static class TestServer
    {
        /// <summary>
        /// The first read of Store or Address starts the server, blocking on StartAsync, and sets
        /// both variables. Later reads reuse that server.
        /// </summary>
        private static readonly Lazy<Zakeran.StandInServer.StandInServer> Server = new Lazy<Zakeran.StandInServer.StandInServer>(() =>
        {
            var server = Zakeran.StandInServer.StandInServer.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("ZAKERAN_SERVER", server.Address);
            // The device's data folder becomes a new temporary folder for this run.
            Environment.SetEnvironmentVariable("ANDROID_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zakeran-tests", Guid.NewGuid().ToString("N")));
            return server;
        });

        public static Zakeran.StandInServer.Store Store => Server.Value.Store;

        public static string Address => Server.Value.Address;

        /// <summary>Points the app's clients at another address for the duration of the returned scope.</summary>
        public static IDisposable Redirect(string address)
        {
            // The value restored is the server's own address, read from the Lazy, not whatever
            // ZAKERAN_SERVER held before the call.
            var before = Address;
            Environment.SetEnvironmentVariable("ZAKERAN_SERVER", address);
            return new Scope(() => Environment.SetEnvironmentVariable("ZAKERAN_SERVER", before));
        }

        private sealed class Scope : IDisposable
        {
            private readonly Action _end;
            public Scope(Action end) { _end = end; }
            /// <summary>
            /// Each Dispose call runs the action.
            /// </summary>
            public void Dispose() => _end();
        }
    }
}

namespace Zakeran.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using MvvmCross.Platform;
    using MvvmCross.Plugins.Messenger;
    using MvvmCross.Plugins.Sqlite;
    using Peltetix.Plugins.Dialogs.Core.Configs;
    using Peltetix.Plugins.Dialogs.Core.Contracts;
    using Peltetix.Plugins.Dialogs.Core.Enums;
    using Peltetix.Plugins.Dialogs.Core.Responses;
    using Syberex.DataAccess;

    /// <summary>Databases in a folder of the test's own, the catalogue copied there from the app's assets.</summary>
    public class TestDatabases : MvxSqliteConnectionFactoryBase
    {
        public TestDatabases(string folder)
        {
            Folder = folder;
            Directory.CreateDirectory(folder);
        }

        public string Folder { get; }

        public override string GetPlattformDatabasePath(string databaseName) => Path.Combine(Folder, databaseName);
    }

    public class TestDataService : SqliteDataService
    {
        public TestDataService(Peltetix.Cross.Shared.Contracts.IPeltetixAppGlobals globals) : base(globals)
        {
        }

        protected override bool EnsureDbExtractedToDisk(string fileName)
        {
            // When the registered factory is TestDatabases, the catalogue goes into its folder;
            // otherwise the bare file name is used as the path.
            var target = Mvx.Resolve<IMvxSqliteConnectionFactory>() is TestDatabases databases ? Path.Combine(databases.Folder, fileName) : fileName;
            // An existing copy is kept, so writes made during a test persist while that folder
            // lives. Each Reset supplies a new folder.
            if (!File.Exists(target))
                File.Copy(Path.Combine(AppContext.BaseDirectory, "Assets", fileName), target);
            // This always reports success; a missing asset makes File.Copy throw instead.
            return true;
        }
    }

    /// <summary>A person at the dialogs: each dialog takes the next scripted answer and is recorded.</summary>
    public class ScriptedDialogs : IPeltetixDialogService
    {
        /// <summary>
        /// Answers are stored as factories, so each response, and its input, is built only when a
        /// dialog dequeues it.
        /// </summary>
        private readonly Queue<Func<PeltetixDialogResponse>> _answers = new Queue<Func<PeltetixDialogResponse>>();
        public List<string> Shown { get; } = new List<string>();
        public DialogContextLayout ContextLayout { get; set; }

        public ScriptedDialogs Answer(DialogActions action, string input = null) => Answer(action, () => input);

        /// <summary>The input is read when the dialog shows, as a person reads what has arrived by then.</summary>
        public ScriptedDialogs Answer(DialogActions action, Func<string> input)
        {
            _answers.Enqueue(() => new PeltetixDialogResponse { SelectedAction = action, Input = input() });
            return this;
        }

        private Task<PeltetixDialogResponse> Next(string text)
        {
            Shown.Add(text);
            // Once the queue is empty, every further dialog gets a Negative response with no
            // input.
            return Task.FromResult(_answers.Count > 0 ? _answers.Dequeue()() : new PeltetixDialogResponse { SelectedAction = DialogActions.Negative });
        }

        public Task ShowMessageDialog(string title, string message, string positiveActionText = "تایید", PeltetixDialogStyles style = PeltetixDialogStyles.Info)
        {
            // Message dialogs are only recorded and never take a queued answer.
            Shown.Add(title + ": " + message);
            return Task.CompletedTask;
        }

        public Task<PeltetixDialogResponse> ShowConfirmDialog(string title, string message, ConfirmConfig config) => Next(title + ": " + message);
        public Task<PeltetixDialogResponse> ShowListPreferenceDialog(string title, string message, string[] list, int selectedItemPosition, ListPrefConfig config) => Next(title);
        public void ShowToast(string message, ToastLenght lenght, PeltetixDialogStyles style) => Shown.Add(message);
        public void ShowSnackBar(string message, ToastLenght lenght, PeltetixDialogStyles style = PeltetixDialogStyles.Info) => Shown.Add(message);
        public Task<PeltetixDialogResponse> ShowPromptDialog(string message, PromptConfig config) => Next(message);
        public Task<PeltetixDialogResponse> ShowProgressDialog(ProgressConfig config, Progress<int> progress) => Next(config.Titile);
    }

    public static class TestData
    {
        /// <summary>The container as the app leaves it for data access: values, messenger, databases, dialogs.</summary>
        public static ScriptedDialogs Reset()
        {
            // Reading Address starts the server if needed, so ZAKERAN_SERVER is set before any
            // service is built.
            TestServer.Address.ToString();
            var values = TestIoC.Reset();
            // Both blob caches become empty in-memory ones, so nothing persists from one test to
            // the next.
            Akavache.BlobCache.LocalMachine = new Akavache.InMemoryBlobCache();
            Akavache.BlobCache.Secure = new Akavache.InMemoryBlobCache();
            Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            // The database folder comes from the values just registered, which gives each reset a
            // new folder.
            Mvx.RegisterSingleton<IMvxSqliteConnectionFactory>(new TestDatabases(values.DatabasesPathBase));
            var dialogs = new ScriptedDialogs();
            Mvx.RegisterSingleton<IPeltetixDialogService>(dialogs);
            return dialogs;
        }
    }
}

namespace Zakeran.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using InAppBilling.Core;
    using InAppBilling.Core.Abstracts;
    using MvvmCross.Core.Platform;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Core.Views;
    using MvvmCross.Platform;
    using Peltetix.Plugin.DownloadManager.Core.Abstractions;
    using Peltetix.Plugin.VersionManager.Core;
    using Peltetix.Plugin.VersionManager.Core.Contracts;
    using Syberex.DataAccess;
    using Torrorex.Shared.Api.Services.Contracts;

    /// <summary>Where the view models' navigation goes: each request and hint, in order.</summary>
    public class RecordingDispatcher : IMvxViewDispatcher
    {
        public List<MvxViewModelRequest> Requests { get; } = new List<MvxViewModelRequest>();
        public List<MvxPresentationHint> Hints { get; } = new List<MvxPresentationHint>();

        public bool ShowViewModel(MvxViewModelRequest request)
        {
            Requests.Add(request);
            return true;
        }

        public bool ChangePresentation(MvxPresentationHint hint)
        {
            Hints.Add(hint);
            return true;
        }

        /// <summary>
        /// This is null when nothing has been shown.
        /// </summary>
        public Type LastShown => Requests.LastOrDefault()?.ViewModelType;
    }

    /// <summary>The store as a test sees it: nothing bought unless the test buys it.</summary>
    public class TestStore : IBillingService
    {
        /// <summary>
        /// One instance is shared by all tests, and TestApp clears its purchases each time.
        /// </summary>
        public static TestStore Instance { get; } = new TestStore();

        public ObservableCollection<Purchase> Purchases { get; } = new ObservableCollection<Purchase>();
        public event EventHandler<PurchasedEventArgs> Purchased;
        public Task InitializeAsync() => Task.CompletedTask;
        public Task<bool> EnsureConnectedAsync() => Task.FromResult(true);
        /// <summary>
        /// Buying through the store's own flow always throws, so tests add purchases with Buy.
        /// </summary>
        public Task PurchaseProductAsync(Product product) => throw new InvalidOperationException("not paid");
        public Task<bool> ReloadPurchasedProductsAsync() => Task.FromResult(Purchases.Any());

        public void Buy(string productId)
        {
            var purchase = new Purchase { ProductId = productId, PurchaseToken = "token" };
            Purchases.Add(purchase);
            // Purchased is raised after the purchase is already in Purchases, so handlers can find
            // it there.
            Purchased?.Invoke(this, new PurchasedEventArgs(purchase));
        }
    }

    public class TestVersionManager : VersionManagerBase
    {
        public TestVersionManager() : base("https://api.selneto.example", 3, null)
        {
        }

        public int VersionCode { get; set; } = 12;
        public override string GetCurrentVersionName() => "2.0";
        protected override int GetCurrentVersionCode() => VersionCode;
        /// <summary>
        /// Every member for permissions, downloading and installing throws, so only CheckVersion's
        /// comparison can be exercised.
        /// </summary>
        protected override Task<bool> CheckAndRequestPermissionIfNeeded() => throw new NotSupportedException();
        protected override void InstallAppUpdate(string filePath) => throw new NotSupportedException();
        protected override bool CheckIfFileExists(string filePath) => throw new NotSupportedException();
        protected override string GetAppName() => throw new NotSupportedException();
        protected override string GetDownloadDirectory() => throw new NotSupportedException();
        protected override void DoStartDownload(IDownloadFile downloadFile) => throw new NotSupportedException();
        protected override string GetPackageName() => throw new NotSupportedException();
    }

    /// <summary>The core app as its platform setup joins it, with navigation recorded.</summary>
    public class TestApp
    {
        public TestApp(TestZakeranValues values = null)
        {
            // Reset runs first, so the registrations below land in the new container.
            Dialogs = TestData.Reset();
            if (values != null)
            {
                Mvx.RegisterSingleton<Syberex.Common.IAppSpecificValues>(values);
                Mvx.RegisterSingleton<Peltetix.Cross.Shared.Contracts.IPeltetixAppGlobals>(values);
            }
            Mvx.RegisterSingleton<IMvxViewDispatcher>(Dispatcher);
            Mvx.RegisterSingleton<IVersionManager>(new TestVersionManager());
            // The globals are resolved now, so the data service uses whichever values were
            // registered above.
            Mvx.RegisterSingleton<IDataService>(new TestDataService(Mvx.Resolve<Peltetix.Cross.Shared.Contracts.IPeltetixAppGlobals>()));
            // The store is static, so purchases from an earlier test are cleared before it is
            // registered.
            TestStore.Instance.Purchases.Clear();
            Mvx.RegisterSingleton<IBillingService>(TestStore.Instance);
            // The app initialises after the services above are registered, so it can resolve them.
            new Syberex.Core.App().Initialize();
            // This registration comes after Initialize, so it replaces any license manager
            // registered before. Being a factory, it is only built on first resolve, from the REST
            // services the app registered.
            Mvx.RegisterSingleton<ILicenseManager>(() => new BaseLicenseManager(Mvx.Resolve<ICommonRestService>(),
                Mvx.Resolve<ITorrorexReportingRestService>(), "test-device", 7));
        }

        public ScriptedDialogs Dialogs { get; }
        public RecordingDispatcher Dispatcher { get; } = new RecordingDispatcher();

        /// <summary>
        /// The view model loads through MvvmCross's loader with the parameters' public properties
        /// as its bundle, so its initialisation receives those values.
        /// </summary>
        public T Load<T>(object parameters = null) where T : IMvxViewModel
            => (T)new MvxViewModelLoader().LoadViewModel(new MvxViewModelRequest(typeof(T),
                new MvxBundle(parameters.ToSimplePropertyDictionary()), null, null), null);
    }

    public static class Eventually
    {
        /// <summary>Waits up to ten seconds for work the app has left running to bring the condition about.</summary>
        public static async Task True(Func<bool> condition)
        {
            // The condition is checked every 50 ms, at most 200 times (about ten seconds), then
            // asserted once more so that a condition still false fails the test.
            for (var i = 0; i < 200 && !condition(); i++)
                await Task.Delay(50);
            Xunit.Assert.True(condition());
        }
    }
}
