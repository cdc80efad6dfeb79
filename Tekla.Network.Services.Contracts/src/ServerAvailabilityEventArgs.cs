using System;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains the event data for the server availability change event. Contains also static instances of instances for
    /// the possible events for faster event handling.
    /// </summary>
    public class ServerAvailabilityEventArgs : EventArgs
    {
        /// <summary>
        /// An instance of <see cref="ServerAvailabilityEventArgs"/> with information that the server is now available.
        /// </summary>
        public static readonly ServerAvailabilityEventArgs Available = new ServerAvailabilityEventArgs(true);

        /// <summary>
        /// An instance of <see cref="ServerAvailabilityEventArgs"/> with information that the server is no longer available.
        /// </summary>
        public static readonly ServerAvailabilityEventArgs NotAvailable = new ServerAvailabilityEventArgs(false);

        /// <summary>
        /// The constructor is private, so Available and NotAvailable are the only instances. A
        /// handler can compare by reference or by IsAvailable.
        /// </summary>
        private ServerAvailabilityEventArgs(bool isAvailable)
        {
            IsAvailable = isAvailable;
        }

        /// <summary>
        /// Gets a value indicating whether the server is available or not.
        /// </summary>
        public bool IsAvailable { get; private set; }
    }
}
