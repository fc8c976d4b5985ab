using Akavache.Sqlite3;
using Android.Runtime;
using System;

namespace Syberex.Droid
{
    /// <summary>
    /// The static constructor only has to name SQLitePersistentBlobCache so the linker keeps it; it
    /// throws if the class is ever initialized.
    /// </summary>
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            throw new Exception(
                typeof(SQLitePersistentBlobCache).FullName);
        }
    }

    /// <summary>
    /// When added to a type, prevents it and any members it contains from being removed by the
    /// linker.
    /// </summary>
    public class PreserveAttribute : System.Attribute
    {
    }
}
