using System;
using System.Diagnostics.CodeAnalysis;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains extensions for conversions needed to modify strings for url purposes.
    /// </summary>
    public static class ConvertExtensions
    {
        /// <summary>
        /// Converts a base64 string to url safe string.
        /// </summary>
        /// <param name="base64String">The string to attempt urlsafeing.</param>
        /// <returns>The modified base64 string.</returns>
        public static string ToBase64UrlSafe(this string base64String)
        {
            // Padding is dropped and '/' and '+' are each swapped for one character. Decoding must
            // undo the same two swaps and re-pad to a multiple of 4. For example, a Guid's 16
            // bytes give 24 characters ending in "==", which become 22. A null string throws
            // NullReferenceException here.
            return base64String.
                Replace("/", "-").
                Replace("+", "_").
                Replace("=", string.Empty);
        }

        /// <summary>
        /// Converts a byte array to url safe string.
        /// </summary>
        /// <param name="data">The byte array to convert.</param>
        /// <returns>The urlsafe base64 string made from the data.</returns>
        public static string ToBase64UrlSafe(this byte[] data)
        {
            // Convert.ToBase64String throws ArgumentNullException for null data.
            return ToBase64UrlSafe(Convert.ToBase64String(data));
        }

        /// <summary>
        /// Converts a guid to url safe string.
        /// </summary>
        /// <param name="guid">The guid to convert.</param>
        /// <returns>The urlsafe string made from the guid's byte array.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1044:PropertiesShouldNotBeWriteOnly",
            Justification = "We want to keep only the urlsafe -conversion methods.")]
        public static string ToBase64UrlSafe(this Guid guid)
        {
            // ToByteArray stores the first three Guid fields little-endian, so these bytes are not
            // in the order of the Guid's text form.
            return ToBase64UrlSafe(guid.ToByteArray());
        }

        /// <summary>
        /// Converts a guid to a url parameter string.
        /// </summary>
        /// <param name="guid">The guid to convert.</param>
        /// <returns>The urlparameter -safe string made from the guid.</returns>
        [SuppressMessage(
            "Microsoft.Design",
            "CA1044:PropertiesShouldNotBeWriteOnly",
            Justification = "We want to keep only the urlsafe -conversion methods.")]
        public static string ToUrlParameter(this Guid guid)
        {
            // Not base64. This gives the 36-character hyphenated "D" format, which already
            // contains only URL-safe characters.
            return guid.ToString();
        }
    }
}
