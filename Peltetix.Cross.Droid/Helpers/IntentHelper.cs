/*
 * Reports whether a package is installed by asking the PackageManager for its info; the
 * missing-package exception is turned into false.
 */
using System;
using Android.Content;

namespace Peltetix.Cross.Droid.Helpers
{
    public static class IntentHelper
    {
        public static bool IsAppAvailable(Context applicationContext, string packageName)
        {
            var manager = applicationContext.PackageManager;
            try
            {
                manager.GetPackageInfo(packageName, Android.Content.PM.PackageInfoFlags.Activities);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
