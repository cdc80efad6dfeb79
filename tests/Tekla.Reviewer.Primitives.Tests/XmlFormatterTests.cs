/*
 * Checks that the XML formatters write and read their values through IXmlSerializable. A color is
 * written as an HTML string and read back. Vector and bitmap formatters that hold no value must
 * leave the reader past their own element, so the next element can still be read.
 */
namespace Tekla.Reviewer.Primitives.Tests
{
    using System.Drawing;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Tekla.Reviewer.Primitives.XmlFomatters;
    using Xunit;

    public class XmlFormatterTests
    {
        [Fact]
        public void ColorIsStoredAsHtmlAndReadBack()
        {
            // The serializer works on the formatter type itself: the explicit cast turns the Color
            // into a formatter for writing, and the cast on the read result turns it back.
            var serializer = new XmlSerializer(typeof(ColorXmlFormatter));
            var text = new StringWriter();
            serializer.Serialize(text, (ColorXmlFormatter)Color.FromArgb(0x12, 0x34, 0x56));
            Assert.Contains("#123456", text.ToString());

            Color read = (ColorXmlFormatter)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.Equal(Color.FromArgb(0x12, 0x34, 0x56).ToArgb(), read.ToArgb());
            // An element with no content reads back as red, so red is what a missing color
            // becomes.
            Color empty = (ColorXmlFormatter)serializer.Deserialize(new StringReader("<ColorXmlFormatter />"));
            Assert.Equal(Color.Red.ToArgb(), empty.ToArgb());
        }

        [Fact]
        public void NullVectorsAndBitmapAreReadPastTheirElements()
        {
            var formatters = new IXmlSerializable[] { new Vector3XmlFormatter(), new UnitVector3XmlFormatter(), new BitmapXmlFormatter() };
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("Pick");
                // Declares the xsi prefix on the root element so its namespace is in scope for
                // every item written below it.
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                for (int i = 0; i < formatters.Length; i++)
                {
                    writer.WriteStartElement("Item" + i);
                    // Each formatter is newly created and holds no value, so this writes its empty
                    // form inside its own ItemN element.
                    formatters[i].WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            var reader = XmlReader.Create(new StringReader(text.ToString()));
            reader.ReadStartElement("Pick");
            for (int i = 0; i < formatters.Length; i++)
            {
                // Before each ReadXml the reader must sit on that item's start element; a
                // formatter that read too little or too much before it makes this name check fail.
                Assert.Equal("Item" + i, reader.Name);
                formatters[i].ReadXml(reader);
            }
            // After the last item the reader must be on Pick's end tag, which shows the bitmap
            // formatter also consumed its whole element.
            Assert.Equal(XmlNodeType.EndElement, reader.NodeType);
        }
    }
}
