namespace Tekla.Reviewer.Primitives.Tests
{
    using System.Drawing;
    using System.IO;
    using System.Xml.Serialization;
    using Tekla.Reviewer.Primitives.XmlFomatters;
    using Xunit;

    public class XmlFormatterTests
    {
        [Fact]
        public void ColorIsStoredAsHtmlAndReadBack()
        {
            var serializer = new XmlSerializer(typeof(ColorXmlFormatter));
            var text = new StringWriter();
            serializer.Serialize(text, (ColorXmlFormatter)Color.FromArgb(0x12, 0x34, 0x56));
            Assert.Contains("#123456", text.ToString());

            Color read = (ColorXmlFormatter)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.Equal(Color.FromArgb(0x12, 0x34, 0x56).ToArgb(), read.ToArgb());
            Color empty = (ColorXmlFormatter)serializer.Deserialize(new StringReader("<ColorXmlFormatter />"));
            Assert.Equal(Color.Red.ToArgb(), empty.ToArgb());
        }
    }
}
