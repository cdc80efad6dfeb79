/*
 * Two scanner buffers. BuildBuffer reads a stream in 4096-character blocks into a growing
 * StringBuilder, so every character read stays available to GetString, and Pos can be set back to
 * any earlier position. LineBuffer joins its lines and passes every call on to a StringBuffer.
 */
namespace Tekla.Reviewer.Primitives.IfcParser
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// A buffer over a stream, filled block by block as the scanner reads.
    /// </summary>
    internal sealed class BuildBuffer : ScanBuff
    {
        private readonly BlockReader reader;
        private readonly StringBuilder text = new StringBuilder();
        private readonly char[] block = new char[4096];
        private int bPos;

        internal BuildBuffer(Stream stream)
        {
            reader = BlockReaderFactory.Raw(stream);
        }

        internal override int Read()
        {
            // Blocks are fetched until the position falls inside the text read so far, so a
            // position set ahead of the text is reached by reading on. A read of zero or fewer
            // characters returns EndOfFile without moving the position.
            while (bPos >= text.Length)
            {
                int read = reader(block, 0, block.Length);
                if (read <= 0)
                    return EndOfFile;
                text.Append(block, 0, read);
            }

            return text[bPos++];
        }

        internal override string GetString(int begin, int limit)
        {
            // The limit is clipped to the text read so far; an empty or inverted range gives "".
            limit = Math.Min(limit, text.Length);
            return limit <= begin ? "" : text.ToString(begin, limit - begin);
        }

        internal override int Pos
        {
            get { return bPos; }
            set { bPos = value; }
        }
    }

    /// <summary>
    /// A buffer over lines of text, read as one text with a line break after each line.
    /// </summary>
    internal sealed class LineBuffer : ScanBuff
    {
        private readonly ScanBuff lines;

        internal LineBuffer(IList<string> source)
        {
            // Each joined break counts as one character in Pos and in GetString ranges.
            lines = new StringBuffer(string.Join("\n", source));
        }

        internal override int Read()
        {
            return lines.Read();
        }

        internal override string GetString(int begin, int limit)
        {
            return lines.GetString(begin, limit);
        }

        internal override int Pos
        {
            get { return lines.Pos; }
            set { lines.Pos = value; }
        }
    }
}
