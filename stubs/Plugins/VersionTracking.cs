// Stand-in for Plugin.VersionTracking: records each version and build the app runs as, in a file
// under the device's data folder (ANDROID_DATA, else the temp folder). The current version and
// build are those of the installed Android package, as the plugin reads them on a device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Plugin.VersionTracking.Abstractions;

namespace Plugin.VersionTracking.Abstractions
{
    public interface IVersionTracking
    {
        bool IsFirstLaunchEver { get; }
        bool IsFirstLaunchForVersion { get; }
        bool IsFirstLaunchForBuild { get; }
        string CurrentVersion { get; }
        string CurrentBuild { get; }
        string PreviousVersion { get; }
        string PreviousBuild { get; }
        string FirstInstalledVersion { get; }
        string FirstInstalledBuild { get; }
        List<string> VersionHistory { get; }
        List<string> BuildHistory { get; }
        void Track();
        bool FirstLaunchForVersion(string version);
        bool FirstLaunchForBuild(string build);
        void OnFirstLaunchOfVersion(string version, Action block);
        void OnFirstLaunchOfBuild(string build, Action block);
    }
}

namespace Plugin.VersionTracking
{
    public class VersionTrackingImplementation : IVersionTracking
    {
        private class History
        {
            public List<string> Versions { get; set; } = new List<string>();
            public List<string> Builds { get; set; } = new List<string>();
        }

        private readonly string _file;
        private History _history;
        private bool _firstLaunchEver, _firstLaunchForVersion, _firstLaunchForBuild;

        public VersionTrackingImplementation(string currentVersion, string currentBuild)
        {
            CurrentVersion = currentVersion;
            CurrentBuild = currentBuild;
            _file = Path.Combine(Environment.GetEnvironmentVariable("ANDROID_DATA") ?? Path.Combine(Path.GetTempPath(), "android-data"),
                "shared_prefs", "Plugin.VersionTracking.json");
        }

        public string CurrentVersion { get; }
        public string CurrentBuild { get; }
        public bool IsFirstLaunchEver => _firstLaunchEver;
        public bool IsFirstLaunchForVersion => _firstLaunchForVersion;
        public bool IsFirstLaunchForBuild => _firstLaunchForBuild;
        public List<string> VersionHistory => (_history ?? Read()).Versions;
        public List<string> BuildHistory => (_history ?? Read()).Builds;
        public string PreviousVersion => Previous(VersionHistory, CurrentVersion);
        public string PreviousBuild => Previous(BuildHistory, CurrentBuild);
        public string FirstInstalledVersion => VersionHistory.FirstOrDefault();
        public string FirstInstalledBuild => BuildHistory.FirstOrDefault();

        public void Track()
        {
            var history = Read();
            _firstLaunchEver = history.Versions.Count == 0 && history.Builds.Count == 0;
            _firstLaunchForVersion = !history.Versions.Contains(CurrentVersion);
            _firstLaunchForBuild = !history.Builds.Contains(CurrentBuild);
            if (_firstLaunchForVersion) history.Versions.Add(CurrentVersion);
            if (_firstLaunchForBuild) history.Builds.Add(CurrentBuild);
            _history = history;
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.WriteAllText(_file, JsonConvert.SerializeObject(history));
        }

        public bool FirstLaunchForVersion(string version) => CurrentVersion == version && IsFirstLaunchForVersion;

        public bool FirstLaunchForBuild(string build) => CurrentBuild == build && IsFirstLaunchForBuild;

        public void OnFirstLaunchOfVersion(string version, Action block)
        {
            if (FirstLaunchForVersion(version)) block();
        }

        public void OnFirstLaunchOfBuild(string build, Action block)
        {
            if (FirstLaunchForBuild(build)) block();
        }

        private History Read() => File.Exists(_file) ? JsonConvert.DeserializeObject<History>(File.ReadAllText(_file)) : new History();

        private static string Previous(List<string> history, string current)
        {
            var index = history.LastIndexOf(current);
            index = index < 0 ? history.Count - 1 : index - 1;
            return index >= 0 ? history[index] : null;
        }
    }

    public static class CrossVersionTracking
    {
        private static IVersionTracking _current;

        public static IVersionTracking Current
        {
            get
            {
                if (_current == null)
                {
                    var context = Android.App.Application.Context;
                    var package = context.PackageManager.GetPackageInfo(context.PackageName, 0);
                    _current = new VersionTrackingImplementation(package.VersionName, package.VersionCode.ToString());
                }
                return _current;
            }
        }
    }
}
