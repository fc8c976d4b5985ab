/*
 * Request implementing IRequest for a package, identified by Id within an app and typed by
 * PackageTypes.
 */
using Torrorex.Shared.Enums;

namespace Torrorex.Shared.Api.Models
{
    public class PackageInfoRequest : IRequest
    {
        public PackageInfoRequest()
        {
            
        }

        public int Id { get; set; }

        public int AppId { get; set; }

        public PackageTypes Type { get; set; }
    }
}
