using System;
using System.Threading;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains the functionality to check whether a server is available or not.
    /// </summary>
    /// <remarks>
    /// The current implementation assumes an HTTP GET request is properly supported
    /// and can use a proxy to allow connection.
    /// </remarks>
    public interface IServerStatus
    {
        /// <summary>
        /// Checks the server status asynchronously. Note that the event <see cref="ServerAvailabilityChanged"/> needs to be subscribed to.
        /// </summary>
        void CheckStatus();

        /// <summary>
        /// Gets a value indicating whether the server is currently available or not.
        /// </summary>
        bool IsServerAvailable { get; }

        /// <summary>
        /// Gets or sets the synchronization context for posting events that are based on controls. 
        /// It is automatically initialized with the context of the main thread.
        /// </summary>
        SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// Gets or sets the interval for checking the server status in regular time intervals.
        /// </summary>
        TimeSpan PingInterval { get; set; }

        /// <summary>
        /// The event that gets fired when the program loses the connection to the server or when the connection is established again 
        /// after being down.
        /// </summary>
        event EventHandler<ServerAvailabilityEventArgs> ServerAvailabilityChanged;

        /// <summary>
        /// Occurs when proxy-authentication is required due to web exception occurring on checking the status.
        /// </summary>
        event EventHandler<ProxyAuthenticationRequiredEventArgs> ProxyAuthenticationRequired;
    }
}
