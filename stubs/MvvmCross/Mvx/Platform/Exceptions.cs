// Stand-in for MvvmCross.Platform.Exceptions: MvxException and ToLongString.
using System;

namespace MvvmCross.Platform.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message) : base(message)
        {
        }

        public MvxException(string messageFormat, params object[] args) : base(string.Format(messageFormat, args))
        {
        }
    }

    public static class MvxExceptionExtensionMethods
    {
        public static string ToLongString(this Exception exception) => exception?.ToString() ?? string.Empty;
    }
}
