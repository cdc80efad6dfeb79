using System;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;

namespace Dorsavia.Utilities.Security
{
    /// <summary>
    /// Static helpers only. The private constructor prevents instances.
    /// </summary>
    public sealed class HashUtilities
    {
        private HashUtilities()
        { 
        }

        /// <summary>
        /// Returns a hash of the given string. If data is null, returns null.
        /// </summary>
        /// <param name="data">The string to hash.</param>
        /// <returns>The hash of the string.</returns>
        public static string CreateHash(string data)
        {
            string hash = null;
            byte[] hashBytes = CreateHashBytes(data);
            if (hashBytes != null && hashBytes != null && hashBytes.Length > 0)
            {
                hash = HexString.ToHexString(hashBytes);
            }
            return hash;
        }

        /// <summary>
        /// Creates a numeric code based on the given string. The code is in range [0, maxValue), that is, the code
        /// is at least 0, and less than maxValue. If data is null, returns null.
        /// </summary>
        /// <param name="data">The data string for generating the code.</param>
        /// <param name="maxValue">The maximum value of the code (exclusive).</param>
        /// <returns>The numeric code.</returns>
        public static long? CreateNumericCode(string data, long maxValue)
        {
            long? code = null;
            byte[] hashBytes = CreateHashBytes (data);
            if (hashBytes != null && hashBytes != null && hashBytes.Length > 0)
            {
                // SHA-1 yields 20 bytes, so the padding branch below never runs for it. Only the
                // first 8 hash bytes are used.
                byte[] rev = new byte[8];

                int size = 8;
                if (hashBytes.Length < 8)
                {
                    for (; size > hashBytes.Length; size--)
                    {
                        rev[size - 1] = 0;
                    }
                }
                int i = 0;
                // Bytes are written in reverse, so hash byte 0 lands at rev[7]. On a little-endian
                // machine that makes it the most significant byte of the long.
                for (; size > 0; size--)
                {
                    byte ch = hashBytes[i++];
                    rev[size - 1] = ch;
                }

                long val = BitConverter.ToInt64(rev, 0);
                // The long range is split into maxValue buckets. For example, maxValue 1000000
                // gives a bucket size of 9223372036854, and the quotient's absolute value falls in
                // 0..1000000. A maxValue of 0 throws.
                long bucketSize = long.MaxValue / maxValue;
                long res = Math.Abs(val / bucketSize);
                // The quotient can reach exactly maxValue, so it is clamped to keep the result
                // exclusive of maxValue.
                if (res >= maxValue)
                {
                    // Needed for rounding issues in small numbers.
                    res = maxValue - 1;
                }
                code = res;
            }
            return code;
        }

        /// <summary>
        /// Creates a numeric code based on the given string. The code is in range [0, maxValue), that is, the code
        /// is at least 0, and less than maxValue. If data is null, returns null.
        /// </summary>
        /// <param name="data">The data string for generating the code.</param>
        /// <param name="maxValue">The maximum value of the code (exclusive).</param>
        /// <param name="insertPrecedingZeros">If true, inserts zeros in front of the code string. Number of precedinz zeros is based on maxValue.</param>
        /// <returns>The numeric code.</returns>
        public static string CreateNumericCodeString(string data, long maxValue, bool insertPrecedingZeros)
        {
            string code = null;
            long? numCode = CreateNumericCode(data, maxValue);
            if (numCode != null)
            {
                StringBuilder buffer = new StringBuilder();
                if (insertPrecedingZeros)
                {
                    // Find the max number of code digits.
                    double maxDigits = (Math.Log10(maxValue - 1));
                    // For example, maxValue 1000 gives Log10(999) = 2.99, which is 3 digits. A
                    // code of 42 has 2 digits, so one zero is added, giving "042".
                    int maxNumDigits = 1 + (int)maxDigits;

                    int numCodeLength = 1 + (int)Math.Log10(numCode.Value);
                    for (int i = 0; i < maxNumDigits - numCodeLength; i++)
                    {
                        buffer.Append('0');
                    }
                }
                buffer.Append(numCode);
                code = buffer.ToString();
            }
            return code;
        }

        /// <summary>
        /// Returns hashes (SHA1) of string.
        /// </summary>
        /// <param name="data">The data to hash.</param>
        /// <returns>Hashed bytes.</returns>
        public static byte[] CreateHashBytes(string data)
        {
            byte[] ret = null;
            if (data != null)
            {
                // The string is hashed as UTF-8, so the same text always yields the same code
                // across machines.
                using (SHA1Managed sha = new SHA1Managed())
                {
                    byte[] dataBytes = Encoding.UTF8.GetBytes(data);
                    byte[] hashBytes = sha.ComputeHash(dataBytes);
                    ret = hashBytes;
                }
            }
            return ret;
        }

        /// <summary>
        /// Tests if the given numeric code matches with the given data. See #CreateNumericCode.
        /// </summary>
        /// <param name="data">The data string, for example username.</param>
        /// <param name="code">The code to verify.</param>
        /// <param name="maxValue">The maximum value of the code (exclusive).</param>
        /// <returns>True, if the code matches, otherwise false.</returns>
        public static bool VerifyNumericCode(string data, long code, long maxValue)
        {
            Boolean res = false;
            if (data != null)
            {
                long? numCode = CreateNumericCode(data, maxValue);
                if (numCode != null
                    && numCode == code
                    )
                {
                    res = true;
                }
            }
            return res;
        }

        /// <summary>
        /// Tests if the given numeric code as string matches with the given data. See #CreateNumericCodeString.
        /// </summary>
        /// <param name="data">The data string, for example username.</param>
        /// <param name="code">The code to verify.</param>
        /// <param name="maxValue">The maximum value of the code (exclusive).</param>
        /// <returns>True, if the code matches, otherwise false.</returns>
        public static bool VerifyNumericCodeString(string data, string code, long maxValue)
        {
            Boolean res = false;
            if (data != null && code != null)
            {
                long? numCode = CreateNumericCode(data, maxValue);
                // Leading zeros parse away, so "042" matches 42. Non-numeric text returns false.
                long codeAsLongValue;
                bool parsed = Int64.TryParse(code, NumberStyles.Integer, CultureInfo.InvariantCulture, out codeAsLongValue);
                if (parsed && numCode != null
                    && numCode == codeAsLongValue
                    )
                {
                    res = true;
                }
            }
            return res;
        }

    }

}
