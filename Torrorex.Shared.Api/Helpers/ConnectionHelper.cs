using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Plugin.Connectivity;
using Torrorex.Shared.Api.Exceptions;

namespace Torrorex.Shared.Api.Helpers
{
    /// <summary>
    /// Provides a common, implementation agnostic framework for connectivity changes and checker
    /// </summary>
    public static class ConnectionHelper
    {        
        /// <summary>
        /// Created lazily on first access to ConnectionObservable and kept for the whole process.
        /// </summary>
        private static BehaviorSubject<bool> _connectionObservable;

        public static void ThrowIfNoConnection()
        {
            if (!IsConnected())
            {
                throw new NoConnectionException();
            }
        }

        /// <summary>
        /// Gets an observerable object for the current connectivity condition of the device.
        /// </summary>
        public static IObservable<bool> ConnectionObservable
        {
            get
            {
                // The check and the assignment are not synchronized, so concurrent first reads
                // could each create a subject and subscribe a handler.
                if (_connectionObservable == null)
                {
                    // BehaviorSubject replays the last known state, so new subscribers get the
                    // current connectivity immediately.
                    _connectionObservable = new BehaviorSubject<bool>(CrossConnectivity.Current.IsConnected);
                    // The handler is never removed, which keeps the subject alive for as long as
                    // the connectivity plugin exists.
                    CrossConnectivity.Current.ConnectivityChanged += (s, e) => _connectionObservable.OnNext(e.IsConnected);
                }

                // AsObservable hides the subject so callers cannot push values into it.
                return _connectionObservable.AsObservable();
            }
        }

        /// <summary>
        /// Gets connection status as boolean value
        /// </summary>
        /// <returns>if there is network, returns true; otherwise, false.</returns>
        public static bool IsConnected()
        {
            // Reads the plugin each time, so the result doesn't depend on ConnectionObservable
            // having been created.
            return CrossConnectivity.Current.IsConnected;
        }
    }
}
