/*
 * Exception that carries no data beyond its type, built by a parameterless constructor.
 */
using System;

namespace Torrorex.Api.Shared.Exceptions
{
    public class ConnectionTimeoutException : Exception
    {
        public ConnectionTimeoutException()
        {
        }
    }
}
