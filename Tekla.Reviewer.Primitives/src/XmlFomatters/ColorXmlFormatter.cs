/*
 * Reads and writes a System.Drawing.Color as the HTML color text that ColorTranslator produces.
 * Implicit conversions let serialized properties swap between Color and this wrapper.
 */
namespace Tekla.Reviewer.Primitives.XmlFomatters
{
    using System.Drawing;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    public class ColorXmlFormatter : IXmlSerializable
    {
        private Color item;

        public ColorXmlFormatter()
        {
        }

        public ColorXmlFormatter(Color item)
        {
            this.item = item;
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            // An empty element keeps this fallback, so it reads back as red.
            string htmlValue = "Red";

            if (!reader.IsEmptyElement)
            {
                reader.Read();
                htmlValue = reader.ReadContentAsString();
                reader.ReadEndElement();
            }
            else
            {
                reader.Read();
            }

            // FromHtml accepts both "#RRGGBB" and known color names.
            item = ColorTranslator.FromHtml(htmlValue);
        }

        public void WriteXml(XmlWriter writer)
        {
            // ToHtml writes a known color by name and any other as "#RRGGBB", with no alpha
            // channel.
            writer.WriteString(ColorTranslator.ToHtml(item));
        }

        public static implicit operator ColorXmlFormatter(Color segment3)
        {
            return new ColorXmlFormatter(segment3);
        }

        public static implicit operator Color(ColorXmlFormatter formatter)
        {
            return formatter.item;
        }
    }
}
