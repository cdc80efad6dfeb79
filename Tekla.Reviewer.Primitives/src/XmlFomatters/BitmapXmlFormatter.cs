namespace Tekla.Reviewer.Primitives.XmlFomatters
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Bitmap serializer.
    /// </summary>
    /// <remarks>It is horribly inefficient: it compresses the bitmap
    /// which takes cpu cycles both when saving and loading and increases
    /// technological memory footprint. Then it converts the whole thing
    /// to base64 string which again takes cycles to do on both ends
    /// and grows the size of the resulting xml. This is probably no
    /// longer temporary solution but final in the current form of
    /// serialization and primitives. After the format is changed
    /// to use binary serialization of all primitives, this base64
    /// mechanism will go away. Atleast when the schemas are changed.</remarks>
    public class BitmapXmlFormatter : IXmlSerializable
    {
        /// <summary>
        /// Bitmaps are stored as JPEG, so saving is lossy and alpha is not kept.
        /// </summary>
        private Bitmap item;

        /// <summary>
        /// Used as the JPEG quality setting on a 0 to 100 scale, not as a compression ratio.
        /// </summary>
        private const long CompressionLevel = 70L;

        private static readonly ImageCodecInfo Encoder;

        private static readonly EncoderParameters EncoderParameters;

        static BitmapXmlFormatter()
        {
            // Throws at type initialization if no JPEG encoder is installed.
            Encoder = ImageCodecInfo.GetImageEncoders().First(e => e.MimeType.Equals("image/jpeg"));
            EncoderParameters = new EncoderParameters(1);
            EncoderParameters.Param[0] = new EncoderParameter(global::System.Drawing.Imaging.Encoder.Quality, CompressionLevel);
        }

        public BitmapXmlFormatter()
        {
        }

        public BitmapXmlFormatter(Bitmap item)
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

            if (!reader.IsEmptyElement)
            {
                reader.Read();

                byte[] data = Convert.FromBase64String(reader.ReadContentAsString());

                // Empty content leaves item null, which matches WriteXml writing nothing for a
                // null bitmap.
                if (data.Length > 0)
                {
                    // The stream is not disposed, because a Bitmap needs its source stream for its
                    // whole lifetime.
                    item = new Bitmap(new MemoryStream(data));
                }

                reader.ReadEndElement();
            }
            else
            {
                reader.Read();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (item != null)
            {
                using (var stream = new MemoryStream())
                {
                    item.Save(stream, Encoder, EncoderParameters);

                    stream.Flush();

                    byte[] data = stream.ToArray();
                    writer.WriteBase64(data, 0, data.Length);
                }
            }
        }

        public static implicit operator BitmapXmlFormatter(Bitmap item)
        {
            return new BitmapXmlFormatter(item);
        }

        public static implicit operator Bitmap(BitmapXmlFormatter formatter)
        {
            return formatter.item;
        }
    }
}
