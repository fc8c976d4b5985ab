/*
 * Request body for the version check, holding the app identifier and the running build's integer
 * version code, both set by the constructor.
 */
namespace Peltetix.Plugin.VersionManager.Core.Api.Models
{
    public class CheckVersionRequest
    {
        public CheckVersionRequest(int appId, int versionCode)
        {
            AppId = appId;
            VersionCode = versionCode;
        }

        public int AppId { get; set; }

        public int VersionCode { get; set; }
    }
}
