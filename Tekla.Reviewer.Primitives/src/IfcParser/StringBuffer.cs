/*
 * Reads characters from one in-memory string, giving a single newline after the last character
 * before reporting end of file.
 */
namespace Tekla.Reviewer.Primitives.IfcParser
{
    internal sealed class StringBuffer : ScanBuff
    {
        private string str;
        private int bPos;
        private int sLen;

        internal StringBuffer(string source)
        {
            str = source;
            sLen = source.Length;

            FileName = null;
        }

        internal override int Read()
        {
            if (bPos < sLen)
                return str[bPos++];

            // For "ab", Read returns 'a', 'b', then '\n' when bPos equals 2, then EndOfFile on
            // every later call as bPos keeps growing.
            if (bPos++ == sLen)
                return '\n';

            return EndOfFile;
        }

        internal override string GetString(int begin, int limit)
        {
            // Limit is clamped to the string length; for "ab", GetString(1, 10) gives "b" and
            // GetString(2, 1) gives an empty string.
            if (limit > sLen)
                limit = sLen;

            if (limit <= begin)
                return "";

            return str.Substring(begin, limit - begin);
        }

        internal override int Pos
        {
            get { return bPos; }
            set { bPos = value; }
        }

        public override string ToString()
        {
            return "StringBuffer";
        }
    }
}
