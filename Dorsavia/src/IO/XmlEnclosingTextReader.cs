using System.IO;
using System.Text.RegularExpressions;

namespace Dorsavia.IO
{
    /// <summary>
    /// Reads a sequence of XML elements with no root (as appended to a file one by one) as the
    /// children of one element with the given name.
    /// </summary>
    public class XmlEnclosingTextReader : TextReader
    {
        private static readonly Regex XmlDeclaration = new Regex(@"<\?xml[^>]*\?>");
        private readonly TextReader _inner;
        private readonly string _rootName;
        private readonly bool _removeXmlDeclarations;
        private StringReader _enclosed;

        /// <param name="removeXmlDeclarations">Drops the XML declarations of the enclosed elements,
        /// which would make the enclosed document invalid.</param>
        public XmlEnclosingTextReader(TextReader inner, string rootName, bool removeXmlDeclarations)
        {
            _inner = inner;
            _rootName = rootName;
            _removeXmlDeclarations = removeXmlDeclarations;
        }

        private StringReader Enclosed
        {
            get
            {
                if (_enclosed == null)
                {
                    string content = _inner.ReadToEnd();
                    if (_removeXmlDeclarations)
                    {
                        content = XmlDeclaration.Replace(content, string.Empty);
                    }
                    _enclosed = new StringReader("<" + _rootName + ">" + content + "</" + _rootName + ">");
                }
                return _enclosed;
            }
        }

        public override int Peek()
        {
            return Enclosed.Peek();
        }

        public override int Read()
        {
            return Enclosed.Read();
        }

        public override int Read(char[] buffer, int index, int count)
        {
            return Enclosed.Read(buffer, index, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
