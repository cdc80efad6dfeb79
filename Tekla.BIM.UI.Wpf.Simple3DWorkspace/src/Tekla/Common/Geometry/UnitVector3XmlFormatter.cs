/*
 * Wraps a UnitVector3 so that XML serialization can read and write it as the child elements X, Y
 * and Z, with implicit conversions in both directions between the wrapper and the vector. ReadXml
 * accepts the children in any order and leaves a missing component at 0. It then passes the parsed
 * vector through TryGetNormalized and stores what that call writes to its out parameter, so the
 * XML does not need to hold a unit-length vector.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Tekla.Common.Geometry
{
    public sealed class UnitVector3XmlFormatter : IXmlSerializable
    {
        public UnitVector3XmlFormatter() { }

        public UnitVector3XmlFormatter( UnitVector3 item )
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

            // A self-closing element has no end tag for ReadEndElement to consume, so it is
            // rejected here.
            if ( reader.IsEmptyElement )
                throw new XmlSchemaException( string.Format( "This element cannot be empty '{0}'", reader.Name ) );

            double x = 0;
            double y = 0;
            double z = 0;

            // Moves from the start tag onto the first child.
            reader.Read();

            // The loop ends at the parent's end tag; a repeated child overwrites the earlier
            // value.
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
                        break;

                    default:
                        throw new XmlSchemaException( string.Format( "Unknown element '{0}'", reader.Name ) );
                }
            }

            reader.MoveToContent();
            reader.ReadEndElement();

            var vector = new Vector3( x, y, z );
            // The success result of TryGetNormalized is not consulted; item keeps whatever the
            // call writes.
            vector.TryGetNormalized( out item );
        }

        public void WriteXml( XmlWriter writer )
        {
            // XmlConvert formats culture-invariantly, so ReadElementContentAsDouble can parse the
            // text back under any locale.
            writer.WriteElementString( "X", XmlConvert.ToString( item.X ) );
            writer.WriteElementString( "Y", XmlConvert.ToString( item.Y ) );
            writer.WriteElementString( "Z", XmlConvert.ToString( item.Z ) );
        }

        #endregion

        public static implicit operator UnitVector3XmlFormatter( UnitVector3 item )
        {
            return new UnitVector3XmlFormatter( item );
        }

        public static implicit operator UnitVector3( UnitVector3XmlFormatter formatter )
        {
            // A null formatter throws NullReferenceException here.
            return formatter.item;
        }

        UnitVector3 item;
    }
}
