namespace Torrorex.Shared.Models.Account
{
    /// <summary>
    /// Represents status of the device id against Db.
    /// </summary>
    public enum AccountValidationStatus
    {
        /// <summary>
        /// Negative, so it sorts below every state the database check can report.
        /// </summary>
        Indeterminate = -1,
        /// <summary>
        /// The device is not in Db.
        /// </summary>
        InValid = 0,
        /// <summary>
        /// The payment is succssfuly verified, adding to Db.
        /// </summary>
        Activated = 1,
        /// <summary>
        /// The device exist in Db.
        /// </summary>
        Valid = 2
    }
}
