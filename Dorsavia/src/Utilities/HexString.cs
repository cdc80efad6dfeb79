using System;
using System.Globalization;
using System.Text;

namespace Dorsavia.Utilities
{
    /// <summary>
    /// Class HexString
    /// </summary>
    /// ----------------------------------------------------------------------------------
    public sealed class HexString
    {
        /// <summary>
        /// Creates a new instance of HexString.
        /// </summary>
        private HexString()
        { 
        }

        /// <summary>
        /// Converts the given byte array into hexadecimal (uppercase).
        /// </summary>
        /// <param name="res">The byte array to convert to hexadecimal.</param>
        /// <returns>The hexadecimal internal presentation of the given byte array.</returns>
        public static string ToHexString(byte[] res)
        {
            // Each byte becomes two characters, so the capacity is twice the byte count.
            StringBuilder buf = new StringBuilder(res.Length << 1);
            foreach (byte b in res)
            {
                buf.Append(String.Format(CultureInfo.InvariantCulture, "{0:x2}", b));
            }
            // Formatted lower-case, then upper-cased at the end. For example, bytes {0x0a, 0xff}
            // give "0AFF". An empty array gives an empty string.
            return buf.ToString().ToUpperInvariant();
        }

        /// <summary>
        /// Returns a byte array with the given hexadecimal representation.
        /// </summary>
        /// <param name="hex">The hexadecimal sequence.</param>
        /// <returns>The byte array represented by the given hexadecimal sequence.</returns>
        public static byte[] ToByteArray(string hex)
        {
            // Integer halving means a trailing odd character is ignored. For example, "0aF" gives
            // one byte, 0x0A.
            byte[] arr = new Byte[hex.Length >> 1];
            int index = 0;
            for (int i = 0; i < arr.Length; i++)
            {
                // The first character is the high nibble. For example, "A5" gives (10 << 4) + 5 =
                // 165.
                arr[i] = (byte)((ParseHexDigit(hex[index++]) << 4) + ParseHexDigit(hex[index++]));
            }
            return arr;
        }

        /// <summary>
        /// Parses a single hex digit.
        /// </summary>
        /// <param name="digit">The single hex digit character to parse.</param>
        /// <returns>The digit.</returns>
        public static int ParseHexDigit(char digit)
        {
            if (digit >= '0' && digit <= '9')
            {
                return digit - '0';
            }
            else if (digit >= 'a' && digit <= 'f')
            {
                return digit - 'a' + 10;
            }
            else if (digit >= 'A' && digit <= 'F')
            {
                return digit - 'A' + 10;
            }
            else
            {
                // Any character outside 0-9, a-f and A-F throws, so whitespace or a "0x" prefix is
                // rejected.
                throw new ArgumentException("Invalid hex character");
            }
        }
    }

}
