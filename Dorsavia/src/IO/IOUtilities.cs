using System.IO;

namespace Dorsavia.IO
{
    /// <summary>
    /// Stream helpers.
    /// </summary>
    public static class IOUtilities
    {
        /// <summary>
        /// Reads the stream from its current position to the end.
        /// </summary>
        public static byte[] ReadStreamToByteArray(Stream stream)
        {
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}
