/*
 * Statically constructs Akavache blob caches and HTTP string content, and references
 * SQLitePersistentBlobCache, so all these types are referenced from one class marked with the
 * local Preserve attribute.
 */
namespace Syberex.DataAccess
{
    using System;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Reactive.Concurrency;
    using System.Text;
    using Akavache;
    using Akavache.Sqlite3;

    [Preserve]
    public static class LinkerPreserve
    {
        static LinkerPreserve()
        {
            // AkavacheIssue
            // https://github.com/akavache/Akavache/issues/279
            IBlobCache cache = new SQLiteEncryptedBlobCache(null, null, null);
            IBlobCache cache1 = new InMemoryBlobCache();

            var stringContent = new StringContent(string.Empty);
            HttpContentHeaders headers = stringContent.Headers;

            var stringSenderToBypassLinker = new StringContent("content", Encoding.UTF8);
            // typeof references SQLitePersistentBlobCache by its full name without constructing an
            // instance.
            throw new Exception(typeof(SQLitePersistentBlobCache).FullName);
        }
    }
}
