// Stand-in for MvvmCross's trace: messages go to the registered IMvxTrace, else to standard error.
using System;

namespace MvvmCross.Platform.Platform
{
    public enum MvxTraceLevel
    {
        Diagnostic,
        Warning,
        Error
    }

    public interface IMvxTrace
    {
        void Trace(MvxTraceLevel level, string tag, Func<string> message);
        void Trace(MvxTraceLevel level, string tag, string message);
        void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
    }

    public static class MvxTrace
    {
        public const string DefaultTag = "mvx";

        public static void Trace(MvxTraceLevel level, string format, params object[] args) => TaggedTrace(level, DefaultTag, format, args);

        public static void Warning(string format, params object[] args) => TaggedTrace(MvxTraceLevel.Warning, DefaultTag, format, args);

        public static void Error(string format, params object[] args) => TaggedTrace(MvxTraceLevel.Error, DefaultTag, format, args);

        public static void TaggedTrace(MvxTraceLevel level, string tag, string format, params object[] args)
        {
            IMvxTrace trace;
            if (Mvx.TryResolve(out trace))
                trace.Trace(level, tag, format, args);
            else if (Environment.GetEnvironmentVariable("MVX_TRACE") != null)
                Console.Error.WriteLine($"{level} {tag}: {Format(format, args)}");
        }

        public static string Format(string format, object[] args)
            => args == null || args.Length == 0 ? format : string.Format(format, args);
    }
}
