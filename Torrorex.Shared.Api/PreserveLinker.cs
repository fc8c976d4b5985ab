/*
 * Declares marker attributes named Preserve in two namespaces, plus a static class whose only code
 * names the SQLitePersistentBlobCache type, so this assembly holds a reference to it. Neither
 * attribute has behavior; the internal one only exposes two settable flags.
 */
using System;
using Akavache;
using Akavache.Sqlite3;
using Torrorex.Shared.Api.Contracts;
using Torrorex.Shared.Api.Models;
using RefitInternalGenerated;
using Torrorex.Shared.Enums;

namespace Torrorex.Shared.Api
{
    [Preserve]
    public static class LinkerPreserve
    {

        static LinkerPreserve()
        {
            // Touching any member of LinkerPreserve runs this constructor and throws, which the
            // runtime wraps in a TypeInitializationException.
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

namespace RefitInternalGenerated
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate | AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Struct)]
    sealed internal class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
