// Stand-in for the advertisement part of the Tekla online service client: there is never an ad.
using System;
using System.Globalization;

namespace Tekla.ArrowheadOnline.Client
{
    public static class Advertisement
    {
        public static AdData GetAd(string advertisementSlotId, CultureInfo uiCulture, bool useCache)
        {
            return null;
        }

        public static void PostponeAd(Uri adUri)
        {
        }
    }
}
