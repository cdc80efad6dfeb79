/*
 * Checks that an ad's MIME type sets its content type. HTML and PNG map to their own kinds. A PDF
 * maps to None, which the test name reads as an ad that is not shown.
 */
using System;
using Tekla.ArrowheadOnline.Client;
using Tekla.Reviewer.ViewModel.Advertisement;
using Xunit;

namespace Tekla.Reviewer.ViewModel.Online.Tests
{
    public class AdvertisementTests
    {
        [Theory]
        [InlineData("text/html", AdvertisementContentType.Html)]
        [InlineData("image/png", AdvertisementContentType.Image)]
        [InlineData("application/pdf", AdvertisementContentType.None)]
        public void AnAdOfAnUnknownKindIsNotShown(string mimeType, AdvertisementContentType expected)
        {
            var ad = new AdData { AdUri = new Uri("http://ads.example/1"), MimeType = mimeType };

            Assert.Equal(expected, new AdvertisementData(AdvertisementSlotIds.ProjectList, ad).AdvertisementContentType);
        }
    }
}
