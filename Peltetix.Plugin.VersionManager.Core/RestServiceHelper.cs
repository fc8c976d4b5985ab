/*
 * Declares an empty class with only a public parameterless constructor.
 */
namespace Peltetix.Plugin.VersionManager.Core
{
    using System.Net.Http;

    public class RestServiceHelper
    {
        public RestServiceHelper()
        {
        }
    }
}
