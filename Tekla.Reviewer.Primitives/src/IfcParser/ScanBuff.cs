/*
 * Abstract source of characters for the IFC scanner, where GetBuffer chooses the subclass from the
 * kind of source: a string, a list of lines, or a stream.
 */
namespace Tekla.Reviewer.Primitives.IfcParser
{
    using System.IO;
    using System.Collections.Generic;


    internal abstract class ScanBuff
    {
        /// <summary>
        /// -1 lies outside the 0 to 65535 range of char values, so Read can signal end of input
        /// without clashing with any character.
        /// </summary>
        internal const int EndOfFile = -1;
        internal const int UnicodeReplacementChar = '\ufffd';

        private string fileNm;

        internal abstract int Pos { get; set; }
        internal abstract int Read();
        internal abstract string GetString(int begin, int limit);

        internal bool IsFile
        {
            get { return fileNm != null; }
        }

        internal string FileName
        {
            get { return fileNm; }
            set { fileNm = value; }
        }

        internal virtual void Mark()
        {
        }

        internal static ScanBuff GetBuffer(string source)
        {
            return new StringBuffer(source);
        }


        internal static ScanBuff GetBuffer(IList<string> source)
        {
            return new LineBuffer(source);
        }

        internal static ScanBuff GetBuffer(Stream source)
        {
            return new BuildBuffer(source);
        }
    }
}
