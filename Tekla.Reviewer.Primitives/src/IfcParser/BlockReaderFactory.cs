/*
 * Builds a BlockReader that fills a char buffer from a stream by widening each byte to the char
 * with the same code, so bytes 0 to 255 become U+0000 to U+00FF.
 */
using System.IO;

namespace Tekla.Reviewer.Primitives.IfcParser
{
    internal static class BlockReaderFactory
    {
        internal static BlockReader Raw(Stream stream)
        {
            return (block, index, number) =>
               {
                   var mBlock = new byte[number];
                   int unicodeRead = stream.Read(mBlock, 0, number);
                   int k = 0, l = index;
                   while (k < unicodeRead)
                   {
                       block[l] = (char)(mBlock[k]);
                       k++;
                       l++;
                   }
                   // Returns the count actually read, which is 0 at the end of the stream.
                   return unicodeRead;
               };
        }
    }
}
