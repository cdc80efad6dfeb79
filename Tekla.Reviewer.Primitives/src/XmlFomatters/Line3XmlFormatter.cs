/*
 * Serialises a Line3 as child elements named Origin and Direction, passing each one to the vector
 * formatters for its coordinates. The enclosing element is written by the caller. ReadXml builds a
 * new line from whatever children it finds.
 */
namespace Tekla.Reviewer.Primitives.XmlFomatters
{
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Tekla.Common.Geometry;

    public class Line3XmlFormatter : IXmlSerializable
    {
        private Line3 item;

        public Line3XmlFormatter()
        {
        }

        public Line3XmlFormatter(Line3 item)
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

            // On an empty element nothing is read and item keeps its previous value.
            if (!reader.IsEmptyElement)
            {
                Vector3 origin = new Vector3();
                UnitVector3 direction = new UnitVector3();

                reader.Read();

                // Children may appear in any order. If one appears twice, the last one wins. A
                // missing child leaves its default vector.
                while (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "Origin":
                            var originFormatter = new Vector3XmlFormatter();
                            // The nested formatter starts on the child's start tag and consumes
                            // the child through its end tag, so the loop continues on the next
                            // sibling.
                            originFormatter.ReadXml(reader);
                            origin = originFormatter;
                            break;

                        case "Direction":
                            var directionFormatter = new UnitVector3XmlFormatter();
                            directionFormatter.ReadXml(reader);
                            direction = directionFormatter;
                            break;

                        default:
                            // Any other child name stops the read instead of being skipped.
                            throw new XmlSchemaException(string.Format("Unknown element '{0}'", reader.Name));
                    }
                }

                // MoveToContent skips whitespace so that ReadEndElement lands on the closing tag
                // of the line element.
                reader.MoveToContent();
                reader.ReadEndElement();

                item = new Line3(origin, direction);
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Only the child elements are written here; the caller opens and closes the enclosing
            // element.
            writer.WriteStartElement("Origin");
            new Vector3XmlFormatter(item.Origin).WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("Direction");
            new UnitVector3XmlFormatter(item.Direction).WriteXml(writer);
            writer.WriteEndElement();
        }

        public static implicit operator Line3XmlFormatter(Line3 line3)
        {
            return new Line3XmlFormatter(line3);
        }

        public static implicit operator Line3(Line3XmlFormatter formatter)
        {
            return formatter.item;
        }
    }
}
