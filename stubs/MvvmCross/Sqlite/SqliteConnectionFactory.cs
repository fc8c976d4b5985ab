// Stand-in for MvvmCross.Plugins.Sqlite: a connection factory handing on to sqlite-net; each
// platform says where its databases live.
using SQLite;

namespace MvvmCross.Plugins.Sqlite
{
    public interface IMvxSqliteConnectionFactory
    {
        SQLiteAsyncConnection GetAsyncConnection(string address);
    }

    public abstract class MvxSqliteConnectionFactoryBase : IMvxSqliteConnectionFactory
    {
        public SQLiteAsyncConnection GetAsyncConnection(string address) => new SQLiteAsyncConnection(GetPlattformDatabasePath(address));

        /// <summary>The file a database of this name is kept in.</summary>
        public abstract string GetPlattformDatabasePath(string databaseName);
    }
}
