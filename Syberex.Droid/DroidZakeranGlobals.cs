using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using MvvmCross.Platform.Platform;
using Peltetix.Cross.Shared.Enums;
using Syberex.Common;
using Syberex.DataAccess;

namespace Syberex.Droid
{
    /// <summary>
    /// The eulogies app's values on Android: its folders under the app's storage, the device's id,
    /// and the package's name and version.
    /// </summary>
    public class DroidZakeranGlobals : ZakeranValuesBase
    {
        private static Context Context => Application.Context;

        public override string AppDownloadsPath => Context.GetExternalFilesDir(Android.OS.Environment.DirectoryDownloads).Path;
        public override int AppId => Constants.AppId;
        public override string BazaarAppPageUrl => "https://cafebazaar.ir/app/" + PackageName;
        public override string DatabasesPathBase => Path.GetDirectoryName(Context.GetDatabasePath(".").Path);
        public override string DeviceId => Android.Provider.Settings.Secure.GetString(Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
        public override string FullVersionSku => "zakeran_premium";
        public override string PackageName => Context.PackageName;
        public override Platforms Platform => Platforms.Android;
        public override string TempDownloadsPath => Context.CacheDir.Path;
        public override float VersionCode => Context.PackageManager.GetPackageInfo(PackageName, 0).VersionCode;

        /// <summary>The store key's segments; none ship with the app.</summary>
        public override string[] GetPkSegments() => new string[0];
    }

    /// <summary>The data service on Android: the catalogue comes out of the app's assets into its databases folder.</summary>
    public class DroidSqliteDataService : SqliteDataService
    {
        public DroidSqliteDataService(Peltetix.Cross.Shared.Contracts.IPeltetixAppGlobals globals) : base(globals)
        {
        }

        protected override bool EnsureDbExtractedToDisk(string fileName)
        {
            var path = Application.Context.GetDatabasePath(fileName).Path;
            if (File.Exists(path))
                return false;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var asset = Application.Context.Assets.Open(fileName))
            using (var file = File.Create(path))
                asset.CopyTo(file);
            return true;
        }
    }

    /// <summary>MvvmCross's trace, written to the device's log.</summary>
    public class DebugTrace : IMvxTrace
    {
        public void Trace(MvxTraceLevel level, string tag, Func<string> message) => Trace(level, tag, message());

        public void Trace(MvxTraceLevel level, string tag, string message)
        {
            switch (level)
            {
                case MvxTraceLevel.Error:
                    Android.Util.Log.Error(tag, message);
                    break;
                case MvxTraceLevel.Warning:
                    Android.Util.Log.Warn(tag, message);
                    break;
                default:
                    Android.Util.Log.Debug(tag, message);
                    break;
            }
        }

        public void Trace(MvxTraceLevel level, string tag, string message, params object[] args)
            => Trace(level, tag, args == null || args.Length == 0 ? message : string.Format(message, args));
    }

    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        /// <summary>The app is Persian, so its layout runs right to left from the start.</summary>
        public static LayoutDirection InitialLayoutDirection { get; private set; } = LayoutDirection.Rtl;
    }
}
