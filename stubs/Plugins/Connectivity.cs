// Stand-in for Plugin.Connectivity: connected while a network interface of this machine is up (the
// back end's stand-in runs on this machine), unless airplane mode is switched on.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public interface IConnectivity
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;
        Task<bool> IsReachable(string host, int msTimeout = 5000);
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation : IConnectivity
    {
        private bool _airplaneMode;

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        /// <summary>
        /// Counts this machine's interfaces that are up or of unknown state, not the device
        /// connection the plugin reads; ConnectivityChanged fires only when this stub's own
        /// AirplaneMode is set.
        /// </summary>
        public bool IsConnected => !_airplaneMode &&
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up || n.OperationalStatus == OperationalStatus.Unknown);

        /// <summary>The device's airplane mode: while on, nothing is connected.</summary>
        public bool AirplaneMode
        {
            get => _airplaneMode;
            set
            {
                _airplaneMode = value;
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });
            }
        }

        public async Task<bool> IsReachable(string host, int msTimeout = 5000)
        {
            if (!IsConnected)
                return false;
            try
            {
                using (var client = new TcpClient())
                {
                    var connect = client.ConnectAsync(host, 80);
                    return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class CrossConnectivity
    {
        private static readonly Lazy<ConnectivityImplementation> Implementation = new Lazy<ConnectivityImplementation>();

        public static ConnectivityImplementation Current => Implementation.Value;
    }
}
