
namespace Torrorex.Shared.Api.Models
{
    /// <summary>
    /// Device report class
    /// </summary>
    public class ReportBase : IRequest
    {
        /// <summary>
        /// Base for reports, holding the app, device, version and platform fields; Action extends
        /// it.
        /// </summary>
        public ReportBase()
        {
        }

        /// <summary>
        /// Gets or sets the application identifier.
        /// </summary>
        /// <value>
        /// The application identifier.
        /// </value>
        public int AppId { get; set; }

        /// <summary>
        /// Gets or sets the device identifier.
        /// </summary>
        /// <value>
        /// The device identifier.
        /// </value>
        public int DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the version code.
        /// </summary>
        /// <value>
        /// The version code.
        /// </value>
        public int VersionCode { get; set; }

        /// <summary>
        /// Gets or sets the platform identifier.
        /// </summary>
        /// <value>
        /// The platform identifier.
        /// </value>
        public int PlatformId { get; set; }

        /// <summary>
        /// Gets or sets the os version.
        /// </summary>
        /// <value>
        /// The os version.
        /// </value>
        public string OsVersion { get; set; }
    }
}
