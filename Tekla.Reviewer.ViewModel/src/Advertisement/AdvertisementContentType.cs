/*
 * Enumerates advertisement content kinds: Html, Image, Xaml, or None.
 */
namespace Tekla.Reviewer.ViewModel.Advertisement
{
    public enum AdvertisementContentType
    {
        Html,
        Image,
        Xaml,
        None
    }
}
