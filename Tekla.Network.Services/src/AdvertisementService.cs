/*
 * Wraps the advertisement client so that callers never see its exceptions. A failed ad fetch is
 * logged and yields null, and a failed postpone is logged and ignored.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using Tekla.ArrowheadOnline.Client;
using Tekla.Diagnostics;
using A2O = Tekla.ArrowheadOnline.Client;

namespace Tekla.Network.Services
{
    [Export(typeof(IAdvertisementService))]
    internal sealed class AdvertisementService : IAdvertisementService
    {
        public AdData GetAdvertisementData(string advertisementSlotId, CultureInfo uiCulture)
        {
            try
            {
                return Advertisement.GetAd(advertisementSlotId, uiCulture, true);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                // Any exception ends here, including one caused by a bad slot id or culture.
                // Callers therefore get null as their only failure signal, on top of whatever
                // GetAd itself returns.
                return null;
            }
        }

        public void PostponeAdvertisement(Uri uri)
        {
            try
            {
                A2O.Advertisement.PostponeAd(uri);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }
    }
}
