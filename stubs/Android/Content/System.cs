// Stand-in for the device's own identity, log and text messaging: the Android id comes from this
// machine, the log goes to a file under the device's data folder, and texts sent are kept.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The device's Android id: sixteen hex digits from this machine's name.</summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                // The name is ignored, so every setting read through this stub gives the same
                // sixteen digits. Android returns each setting's own value.
                var hash = 1469598103934665603UL;
                foreach (var c in Environment.MachineName)
                    hash = (hash ^ c) * 1099511628211UL;
                return hash.ToString("x16");
            }
        }
    }
}

namespace Android.Telephony
{
    public class SmsManager : Java.Lang.Object
    {
        public static SmsManager Default { get; } = new SmsManager();

        /// <summary>Texts the device has sent: (number, text).</summary>
        public List<Tuple<string, string>> Sent { get; } = new List<Tuple<string, string>>();

        public void SendTextMessage(string destinationAddress, string scAddress, string text, Android.App.PendingIntent sentIntent, Android.App.PendingIntent deliveryIntent)
        {
            // The sent and delivery intents are never fired here, whereas Android sends them once
            // the text is sent and delivered.
            lock (Sent) Sent.Add(Tuple.Create(destinationAddress, text));
        }
    }
}

namespace Android.Util
{
    public static class Log
    {
        private static readonly object Lock = new object();

        private static void Write(string level, string tag, string message)
        {
            lock (Lock)
            {
                var file = Path.Combine(Android.OS.Environment.DataRoot, "logcat.txt");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, $"{DateTime.Now:HH:mm:ss.fff} {level}/{tag}: {message}{System.Environment.NewLine}");
            }
        }

        public static int Debug(string tag, string msg) { Write("D", tag, msg); return 0; }
        public static int Info(string tag, string msg) { Write("I", tag, msg); return 0; }
        public static int Warn(string tag, string msg) { Write("W", tag, msg); return 0; }
        public static int Error(string tag, string msg) { Write("E", tag, msg); return 0; }
    }
}

namespace Android.App
{
    public enum DownloadError
    {
        Unknown = 1000,
        FileError = 1001,
        UnhandledHttpCode = 1002,
        HttpDataError = 1004,
        TooManyRedirects = 1005,
        InsufficientSpace = 1006,
        DeviceNotFound = 1007,
        CannotResume = 1008,
        FileAlreadyExists = 1009
    }
}
