using System;

namespace Tekla.Reviewer.ViewModel.Advertisement
{
	/// <summary>
	/// Interface for an advertisement event.
	/// </summary>
    internal interface IAdvertisementEvent
    {
        /// <summary>
        /// Registers the event.
        /// </summary>
        void Register();

        /// <summary>
        /// Occurs when the event is activated.
        /// </summary>
        event EventHandler Activated;

        /// <summary>
        /// Gets the advertisement slot identifier for which the event was registered.
        /// </summary>
        string AdvertisementSlotIdentifier { get; }
    }
}
