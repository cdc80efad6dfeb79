using System;

namespace Dorsavia.Utilities
{
    /// <summary>
    /// Class EmailUtilities
    /// </summary>
    /// ---------------------------------------------------------------------
    public sealed class EmailUtilities
    {
        /// <summary>
        /// Creates a new instance of EmailUtilities.
        /// </summary>
        private EmailUtilities()
        {
        }

        /// <summary>
        /// Encodes the reserved charactars in the given mailto argument according to RFC 3986.
        /// </summary>
        /// <param name="argument">The argument to encode.</param>
        /// <returns>The encoded argument.</returns>
        public static string FormatMailtoArgument (string argument)
        {
            // "%" must be replaced first. Otherwise the "%" characters introduced by the later
            // replacements would be encoded again, e.g. "&" would become "%2526". A null argument
            // throws.
            return argument.Replace( "%", "%25").Replace ("&", "%26").Replace(":", "%3A").Replace("\r", "%0D").Replace ("\n", "%0A").Replace("?", "%3F").Replace( "\"", "%22").Replace (" ", "%20").Replace("#", "%23");
        }
    }

}
