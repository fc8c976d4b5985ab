using System;
using System.IO;
using System.Threading;

namespace Zakeran.Host
{
    public static class Program
    {
        /// <summary>
        /// Starts the back end's stand-in (unless ZAKERAN_SERVER names one), boots the device with
        /// its data in ANDROID_DATA (a fresh folder unless set), launches the app and reads a
        /// person's input from standard input, one command a line, printing the screen after each.
        /// </summary>
        public static int Main(string[] args)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ANDROID_DATA")))
                Environment.SetEnvironmentVariable("ANDROID_DATA", Path.Combine(Path.GetTempPath(), "zakeran-device"));
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ZAKERAN_SERVER")))
            {
                var server = Zakeran.StandInServer.StandInServer.StartAsync().GetAwaiter().GetResult();
                Environment.SetEnvironmentVariable("ZAKERAN_SERVER", server.Address);
                Console.WriteLine($"(the back end's stand-in is at {server.Address}; its texts and reports are printed in brackets)");
            }
            var launcher = new Launcher();
            launcher.Start();
            Console.Write(launcher.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit")
                    break;
                if (line.StartsWith("wait "))
                {
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(line.Substring(5))));
                    Console.Write(launcher.Screen());
                    continue;
                }
                Console.WriteLine("> " + line);
                Console.Write(launcher.Do(line));
            }
            return 0;
        }
    }
}
