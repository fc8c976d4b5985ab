/*
 * Read-only contract for app settings: identity, version, API base address, download folders,
 * platform and device id.
 */
using Peltetix.Cross.Shared.Enums;

namespace Peltetix.Cross.Shared.Contracts
{
    public interface IPeltetixAppGlobals
    {
        int AppId { get; }

        string AppName { get; }

        float VersionCode { get; }

        string ApiUrlBase { get; }

        string TempDownloadsPath { get; }

        string AppDownloadsPath { get; }

        /// <summary>
        /// Typed with the Platforms enum, whose members start at 1.
        /// </summary>
        Platforms Platform { get; }

        string PackageName { get; }

        string DeviceId { get; }
    }
}
