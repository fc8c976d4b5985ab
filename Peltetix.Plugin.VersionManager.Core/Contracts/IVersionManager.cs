/*
 * Contract for the version manager, which has two parts. The first is read-only launch and history
 * queries, plus first-launch checks and callbacks for a given version or build. The second is a
 * server-backed update path that checks for the newest version, downloads the package and installs
 * it.
 */
namespace Peltetix.Plugin.VersionManager.Core.Contracts
{
    using System;
    using System.Threading.Tasks;

    using Models;

    public interface IVersionManager
    {
        bool IsFirstLaunchEver { get; }

        bool IsFirstLaunchForVersion { get; }

        bool IsFirstLaunchForBuild { get; }

        string CurrentVersionName { get; }

        string CurrentBuild { get; }

        string PreviousVersion { get; }

        string PreviousBuild { get; }

        string FirstInstalledVersion { get; }

        string FirstInstalledBuild { get; }

        System.Collections.Generic.List<string> VersionHistory { get; }

        System.Collections.Generic.List<string> BuildHistory { get; }

        int CurrentVersionCode { get; }

        #region VersionTracking Usage

        void Track();

        bool FirstLaunchForVersion(string version);

        bool FirstLaunchForBuild(string build);

        void OnFirstLaunchOfVersion(string version, Action block);

        void OnFirstLaunchOfBuild(string build, Action block);

        #endregion

        #region VersionManager Usage
        /// <summary>
        /// Returns the server's view of the newest version merged with the locally read current
        /// version name.
        /// </summary>
        Task<VersionInfo> CheckVersion();

        void DownloadAndInstall(VersionInfo versionInfo);

        /// <summary>
        /// Runs the check, prompt and download sequence in one call, instead of the separate
        /// CheckVersion and DownloadAndInstall steps.
        /// </summary>
        Task StartCheckForUpdatesFlowAsync();
        #endregion
    }
}
