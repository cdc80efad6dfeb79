/*
 * Wraps a Segment3 so XmlSerializer can write and read it as Extent, Origin and Direction child
 * elements. Implicit conversions let callers pass a Segment3 wherever the formatter is expected
 * and get the segment back unchanged. Origin and Direction are handed to the Vector3 and
 * UnitVector3 formatters, which write their contents inside the wrapper elements written here.
 * Reading collects the three children into temporaries and builds the segment once the closing tag
 * is reached.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using Tekla.Common.Geometry;
using Tekla.Reviewer.Primitives;


namespace Tekla.Reviewer.Primitives.XmlFomatters
{
    /// <summary>
    /// Holds one segment; the parameterless constructor leaves it at its default until ReadXml
    /// assigns it.
    /// </summary>
    public class Segment3XmlFormatter : IXmlSerializable
    {
        Segment3 item;
        #region Constructors

        public Segment3XmlFormatter() {}
        
        public Segment3XmlFormatter(Segment3 item)
        {
            this.item = item;
        }

        #endregion


        #region Implicit operators
        public static implicit operator Segment3XmlFormatter(Segment3 segment3)
        {            
            return new Segment3XmlFormatter(segment3);
        }

        /// <summary>
        /// Returns the wrapped segment, which stays at its default when ReadXml met an empty
        /// element.
        /// </summary>
        public static implicit operator Segment3(Segment3XmlFormatter formatter)
        {
            return formatter.item;
        }
        
        #endregion

        #region IXmlSerializable Members

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            // Returning null is allowed by the IXmlSerializable contract, so no schema is
            // published.
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            // add empty element check
            if (!reader.IsEmptyElement)
            {
                // Children that are absent keep these defaults, so an element without Extent
                // yields an extent of zero.
                double tempDouble = 0.0f;
                Vector3 tempOrigin = new Vector3();
                UnitVector3 tempDirection = new UnitVector3();

                // Moves past the start tag onto the first child, so the loop tests child elements.
                reader.Read();
                while (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "Extent":
                            tempDouble = reader.ReadElementContentAsDouble();
                            break;
                        case "Origin":
                            Vector3XmlFormatter vectorReader = new Vector3XmlFormatter();
                            vectorReader.ReadXml(reader);
                            tempOrigin = vectorReader;
                            break;
                        case "Direction":
                            UnitVector3XmlFormatter directionReader = new UnitVector3XmlFormatter();
                            directionReader.ReadXml(reader);
                            tempDirection = directionReader;
                            break;
                        default:
                            // Any other child name aborts reading instead of being skipped.
                            throw new XmlSchemaException(String.Format("Unknown element '{0}'", reader.Name));
                    }
                }
                // Skips whitespace so ReadEndElement lands on the closing tag.
                reader.MoveToContent();
                reader.ReadEndElement();
                // Built only after the loop, so children may come in any order and a repeated
                // child overwrites the earlier value.
                item = new Segment3(tempOrigin, tempDirection, tempDouble);
            }
        }

        /// <summary>
        /// Writes only child elements; the caller writes the enclosing element, as IXmlSerializable
        /// expects.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // Write the extent as string
            writer.WriteElementString("Extent", XmlConvert.ToString(item.Extent));

            // Write Origin
            {
                writer.WriteStartElement("Origin");
                new Vector3XmlFormatter(item.Origin).WriteXml(writer);
                writer.WriteEndElement();
            }

            // Write Direction
            {
                writer.WriteStartElement("Direction");
                new UnitVector3XmlFormatter(item.Direction).WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        #endregion
    }

}
