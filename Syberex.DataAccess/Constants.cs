/*
 * Holds compile-time constants shared across the data layer: identifiers, keys, the web API host,
 * a tracing tag and a delay value.
 */
namespace Syberex.DataAccess
{
    public static class Constants
    {
        public const int MadahParentId = 2859;
        /// <summary>
        /// This app's id on the shared web API.
        /// </summary>
        public const int AppId = 3;
        public const string SmsNumber ="30001234";
        /// <summary>
        /// AllSubjectsKey also uses 0. Both are const, so their values are built into callers at
        /// compile time.
        /// </summary>
        public const int AllContentsKey = 0;
        public const string SyberexWebApiHost = "http://api.contentsite.example/Syberex";
        public const string TracingTag = "BrimelorTrace";
        public const int AllSubjectsKey = 0;
        public const int VerifySentSmsDelay = 7000;
    }

}
