using System;
using System.Globalization;
using Tekla.ArrowheadOnline.Client;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains functionality for fetching advertisement data.
    /// </summary>
    public interface IAdvertisementService
    {
        /// <summary>
        /// Returns the advertisement data for the given slot id.
        /// </summary>
        /// <param name="advertisementSlotId">The slot id requesting the advertisement data for.</param>
        /// <param name="uiCulture">The UI language set in the application.</param>
        /// <returns>The advertisement data.</returns>
        AdData GetAdvertisementData(string advertisementSlotId, CultureInfo uiCulture);

        /// <summary>
        /// Postpones an ad by the uri the ad was viewed at.
        /// </summary>
        /// <param name="uri">The uri of the ad to postpone.</param>
        void PostponeAdvertisement(Uri uri);
    }
}
