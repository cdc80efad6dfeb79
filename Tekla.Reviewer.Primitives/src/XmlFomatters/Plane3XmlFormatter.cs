/*
 * Serialises a Plane3 as a Constant number and a Normal unit vector, each in its own child
 * element. ReadXml puts the pieces together into a new plane. Implicit conversions let callers use
 * Plane3 and the formatter interchangeably.
 */
namespace Tekla.Reviewer.Primitives.XmlFomatters
{
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Tekla.Common.Geometry;

    public class Plane3XmlFormatter : IXmlSerializable
    {
        private Plane3 item;

        public Plane3XmlFormatter()
        {
        }

        public Plane3XmlFormatter(Plane3 item)
        {
            this.item = item;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();

            // An empty element leaves item as it was.
            if (!reader.IsEmptyElement)
            {
                double constant = 0;
                UnitVector3 normal = new UnitVector3();

                reader.Read();

                // The loop matches children by name, so Constant and Normal can come in either
                // order. A missing Constant stays 0.
                while (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "Constant":
                            // ReadElementContentAsDouble parses the text in xs:double format and
                            // moves past the element's end tag.
                            constant = reader.ReadElementContentAsDouble();
                            break;

                        case "Normal":
                            var normalFormatter = new UnitVector3XmlFormatter();
                            normalFormatter.ReadXml(reader);
                            normal = normalFormatter;
                            break;

                        default:
                            // An unexpected child name throws rather than being ignored.
                            throw new XmlSchemaException(string.Format("Unknown element '{0}'", reader.Name));
                    }
                }

                reader.MoveToContent();
                reader.ReadEndElement();

                // The plane constructor takes the normal first, although the XML holds the
                // constant first.
                item = new Plane3(normal, constant);
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // XmlConvert formats without regard to culture, so the value reads back the same under
            // any locale.
            writer.WriteElementString("Constant", System.Xml.XmlConvert.ToString(item.Constant));

            writer.WriteStartElement("Normal");
            new UnitVector3XmlFormatter(item.Normal).WriteXml(writer);
            writer.WriteEndElement();
        }

        public static implicit operator Plane3XmlFormatter(Plane3 plane3)
        {
            return new Plane3XmlFormatter(plane3);
        }

        public static implicit operator Plane3(Plane3XmlFormatter formatter)
        {
            return formatter.item;
        }
    }
}
