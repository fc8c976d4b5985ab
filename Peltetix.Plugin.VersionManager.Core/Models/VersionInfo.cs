/*
 * Flattened result of a version check. It holds the server response fields, with name and code
 * renamed with a Newest prefix, plus the locally read CurrentVersionName.
 */
namespace Peltetix.Plugin.VersionManager.Core.Models
{
    public class VersionInfo
    {
        public VersionInfo()
        {

        }

        public string CurrentVersionName { get; set; }

        public bool IsUpdated { get; set; }

        public string NewestVersionName { get; set; }

        public int NewestVersionCode { get; set; }

        public string NewFeatures { get; set; }

        public string DownloadUrl { get; set; }

        public float FileSize { get; set; }
    }
}
