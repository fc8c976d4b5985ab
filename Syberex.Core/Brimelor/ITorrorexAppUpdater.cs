/*
 * Declares one operation that starts a download from a URL under a version name.
 */
namespace Syberex.Core.Brimelor
{
    public interface ITorrorexAppUpdater
    {
        void DoDownload(string url, string versionName);
    }
}
