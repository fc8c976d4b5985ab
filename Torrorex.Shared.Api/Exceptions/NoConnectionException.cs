using System;

namespace Torrorex.Shared.Api.Exceptions
{
    /// <summary>
    /// Thrown by ConnectionHelper when the device reports no connectivity.
    /// </summary>
    public class NoConnectionException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoConnectionException"/> class.
        /// </summary>
        public NoConnectionException()
        {
        }
    }
}
