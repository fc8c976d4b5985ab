namespace Syberex.DataAccess.Models
{
    /// <summary>
    /// Values are implicit from zero, so NotDownloaded is the default of an unset field.
    /// </summary>
    public enum DownloadStatus
    {
        NotDownloaded,
        Pending,
        Running,
        Paused,
        Failed,
        Completed,
        Indeterminate,
        /// <summary>
        /// A track's status while it is being looked up.
        /// </summary>
        Loading
    }
}
