using System;

namespace Torrorex.Shared.Api.Exceptions
{
    /// <summary>
    /// Carries no message or inner exception, like the other exceptions here.
    /// </summary>
    public class ServiceNotAvailableException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceNotAvailableException"/> class.
        /// </summary>
        public ServiceNotAvailableException()
        {
        }
    }
}
