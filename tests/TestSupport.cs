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
            MvxSimpleIoCContainer.Initialize();
            var values = new TestZakeranValues(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zakeran-tests", System.Guid.NewGuid().ToString("N")), appId);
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
        private static readonly Lazy<Zakeran.StandInServer.StandInServer> Server = new Lazy<Zakeran.StandInServer.StandInServer>(() =>
        {
            var server = Zakeran.StandInServer.StandInServer.StartAsync().GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("ZAKERAN_SERVER", server.Address);
            Environment.SetEnvironmentVariable("ANDROID_DATA", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zakeran-tests", Guid.NewGuid().ToString("N")));
            return server;
        });

        public static Zakeran.StandInServer.Store Store => Server.Value.Store;

        public static string Address => Server.Value.Address;

        /// <summary>Points the app's clients at another address for the duration of the returned scope.</summary>
        public static IDisposable Redirect(string address)
        {
            var before = Address;
            Environment.SetEnvironmentVariable("ZAKERAN_SERVER", address);
            return new Scope(() => Environment.SetEnvironmentVariable("ZAKERAN_SERVER", before));
        }

        private sealed class Scope : IDisposable
        {
            private readonly Action _end;
            public Scope(Action end) { _end = end; }
            public void Dispose() => _end();
        }
    }
}
