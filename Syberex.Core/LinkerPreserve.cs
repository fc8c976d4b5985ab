/*
 * Keeps a code reference to the SQLite blob cache type and declares the empty Preserve marker
 * attribute that is applied to that class.
 */
using System;
using MvvmCross.Platform.Converters;
using Akavache.Sqlite3;

namespace Syberex.Core
{
    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            throw new Exception(typeof(SQLitePersistentBlobCache).FullName);
        }
    
}

    public class PreserveAttribute : Attribute
    {
        public PreserveAttribute()
        {
        }
    }
}
