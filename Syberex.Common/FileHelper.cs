using System.IO;
using Peltetix.Cross.Shared.Contracts;
using MvvmCross.Platform;

namespace Syberex.Common
{
    /// <summary>
    /// Resolves the current app's values through the MvvmCross container on every access, so it
    /// only works after IAppSpecificValues is registered.
    /// </summary>
    public static class FileHelper
    {
        static IPeltetixAppGlobals AppGlobals
        {
            get { return Mvx.Resolve<IAppSpecificValues>(); }
        }

        /// <summary>
        /// AppId 3 gets the Syberex_ prefix and every other id gets selneto_; for id "42" with
        /// AppId 3 the name is Syberex_42.Mp3.
        /// </summary>
        public static string GetLocalFileFullPath(string madahiId)
        {
            var fileName = $"selneto_{madahiId}.Mp3";
            if (AppGlobals.AppId == 3)
            {
                fileName = $"Syberex_{madahiId}.Mp3";
            }
            return Path.Combine(GetAudioDownloadsPath(), fileName);
        }

        /// <summary>
        /// Read fresh from the registered values on each call rather than cached.
        /// </summary>
        public static string GetAudioDownloadsPath()
        {
            return AppGlobals.AppDownloadsPath;
        }
    }
}
