/*
 * Turns an ad service reply into display data for one slot. The slot id is always kept, the MIME
 * type decides how the content is rendered, and the content and click-through addresses are copied
 * over. A missing reply, address or MIME type gives None.
 */
using System;
using System.Linq;
using Tekla.ArrowheadOnline.Client;

namespace Tekla.Reviewer.ViewModel.Advertisement
{
    public class AdvertisementData
    {
        public AdvertisementData(string advertisementSlotId, AdData advertisementData)
        {
            this.AdvertisementSlotId = advertisementSlotId;

            // Returning here leaves AdvertisementUri and AdvertisementLinkUri null, and
            // AdvertisementManagement drops None results before they reach listeners.
            if (advertisementData == null || advertisementData.AdUri == null || advertisementData.MimeType == null)
            {
                this.AdvertisementContentType = AdvertisementContentType.None;
                return;
            }

            // The checks run in this order and string.Contains is case-sensitive, so
            // "application/xhtml+xml" becomes Html before the image test, while "Image/PNG"
            // matches nothing.
            if (advertisementData.MimeType.Contains("html"))
            {
                this.AdvertisementContentType = AdvertisementContentType.Html;
            }
            else
            {
                // A MIME type matching none of the names gives None, so nothing is shown.
                if (advertisementData.MimeType.Contains("image"))
                {
                    this.AdvertisementContentType = AdvertisementContentType.Image;
                }
                else if (advertisementData.MimeType.Contains("xaml"))
                {
                    this.AdvertisementContentType = AdvertisementContentType.Xaml;
                }
                else
                {
                    this.AdvertisementContentType = AdvertisementContentType.None;
                }
            }

            // This line is also reached for an unmatched MIME type, so a None result can still
            // carry addresses.
            this.AdvertisementUri = advertisementData.AdUri;
            // When the service sends no link, a fixed fallback address is used, so the link is
            // never null after this point.
            this.AdvertisementLinkUri = advertisementData.AdLink ?? new Uri("http://www.modelreview.example");
        }

        public string AdvertisementSlotId { get; set; }

        public AdvertisementContentType AdvertisementContentType { get; set; }

        public Uri AdvertisementUri { get; set; }

        public Uri AdvertisementLinkUri { get; set; }
    }

    public class AdvertisementDataEventArgs : EventArgs
    {
        public AdvertisementData AdvertisementData { get; set; }
    }
}
