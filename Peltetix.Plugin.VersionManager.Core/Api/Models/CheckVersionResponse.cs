/*
 * Deserialized reply to the version check; VersionManagerBase.CheckVersion copies every field into
 * a VersionInfo and adds the locally read current version name.
 */
namespace Peltetix.Plugin.VersionManager.Core.Api.Models
{
    public class CheckVersionResponse
    {
        public CheckVersionResponse()
        {

        }
        public bool IsUpdated { get; set; }

        public string VersionName { get; set; }

        public int VersionCode { get; set; }

        public string NewFeatures { get; set; }

        public string DownloadUrl { get; set; }

        public float FileSize { get; set; }
    }
}
