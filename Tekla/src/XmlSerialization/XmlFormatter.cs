using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Tekla.XmlSerialization
{
    /// <summary>
    /// Serializes a value declared as <typeparamref name="T"/> with the serializer of its runtime
    /// type, whose name is kept in the "type" attribute so that reading can find it again.
    /// </summary>
    public class XmlFormatter<T> : IXmlSerializable where T : class
    {
        private T item;

        public XmlFormatter()
        {
        }

        public XmlFormatter(T item)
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
            var type = TypeCache.GetType(reader.GetAttribute("type"));

            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            reader.ReadStartElement();
            reader.MoveToContent();
            item = (T)reader.ReadXml(type);
            reader.MoveToContent();
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("type", item.GetType().FullName);
            writer.WriteXml(item);
        }

        public static implicit operator XmlFormatter<T>(T item)
        {
            return item == null ? null : new XmlFormatter<T>(item);
        }

        public static implicit operator T(XmlFormatter<T> formatter)
        {
            return formatter == null ? null : formatter.item;
        }
    }
}
