/*
 * Wraps a Vector3 so that XML serialization can read and write it as the child elements X, Y and
 * Z. The implicit conversions let a serializable member use the wrapper while callers work with
 * the vector. ReadXml requires a non-empty element, reads the children in any order and leaves a
 * missing one at 0, so a parent with no children gives (0,0,0). An unknown child name throws. The
 * values are stored unchanged, with no normalization.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Tekla.Common.Geometry
{
    public sealed class Vector3XmlFormatter : IXmlSerializable
    {
        public Vector3XmlFormatter() { }

        public Vector3XmlFormatter( Vector3 item )
        {
            this.item = item;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            reader.MoveToContent();

            if ( reader.IsEmptyElement )
                throw new XmlSchemaException( string.Format( "This element cannot be empty '{0}'", reader.Name ) );

            double x = 0;
            double y = 0;
            double z = 0;

            // Steps from the start tag onto the first child, so IsStartElement tests the children
            // and not the parent.
            reader.Read();

            while ( reader.IsStartElement() )
            {
                switch ( reader.Name )
                {
                    case "X":
                        x = reader.ReadElementContentAsDouble();
                        break;

                    case "Y":
                        y = reader.ReadElementContentAsDouble();
                        break;

                    case "Z":
                        z = reader.ReadElementContentAsDouble();
                        // If the same child appears twice, the later value wins.
                        break;

                    default:
                        throw new XmlSchemaException( string.Format( "Unknown element '{0}'", reader.Name ) );
                }
            }

            reader.MoveToContent();
            // Consumes the parent's end tag, so the caller's reader is positioned after this
            // element.
            reader.ReadEndElement();

            item = new Vector3( x, y, z );
        }

        public void WriteXml( XmlWriter writer )
        {
            // Culture-invariant formatting keeps the decimal separator a dot, matching what
            // ReadElementContentAsDouble expects.
            writer.WriteElementString( "X", XmlConvert.ToString( item.X ) );
            writer.WriteElementString( "Y", XmlConvert.ToString( item.Y ) );
            writer.WriteElementString( "Z", XmlConvert.ToString( item.Z ) );
        }

        #endregion

        public static implicit operator Vector3XmlFormatter( Vector3 item )
        {
            return new Vector3XmlFormatter( item );
        }

        public static implicit operator Vector3( Vector3XmlFormatter formatter )
        {
            // A null formatter throws NullReferenceException here.
            return formatter.item;
        }

        Vector3 item;
    }
}
