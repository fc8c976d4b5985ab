/*
 * Declares an exception type with only a parameterless constructor and no members of its own.
 */
namespace Syberex.Core.Exceptions
{
    using System;

    public class UnExpectedSearchTermLenghException : Exception
    {
        public UnExpectedSearchTermLenghException()
        {
        }
    }
}
