/*
 * Thrown by the contents extensions when a server response reports an error.
 */
using System;

namespace Torrorex.Shared.Api.Exceptions
{
    public class ServerSideException : Exception
    {
        public ServerSideException()
        {
        }
    }
}
