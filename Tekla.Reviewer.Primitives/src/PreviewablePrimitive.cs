/*
 * Adds a preview bitmap to named primitives, falling back to a shared 2×2 white bitmap when none
 * is set, so PreviewImage never returns null.
 */
using System.Drawing;
using System.Xml.Serialization;
using Tekla.Reviewer.Primitives.XmlFomatters;

namespace Tekla.Reviewer.Primitives
{
    public abstract class PreviewablePrimitive : NamedPrimitive
    {
        private Bitmap previewImage;

        private static readonly Bitmap EmptyBitmap;

        /// <summary>
        /// Runs once per process; the placeholder is shared by every instance and subclass.
        /// </summary>
        static PreviewablePrimitive()
        {
            EmptyBitmap = new Bitmap(2, 2);
            using (var graphics = Graphics.FromImage(EmptyBitmap))
            {
                using (var brush = new SolidBrush(Color.FromArgb(255, 255, 255)))
                {
                    graphics.FillRectangle(brush, 0, 0, 2, 2);
                }
            }
        }

        protected PreviewablePrimitive(string identifier)
            : base(identifier)
        {
        }

        [XmlElement(Type = typeof(BitmapXmlFormatter))]
        public Bitmap PreviewImage
        {
            get
            {
                // Setting null brings back the placeholder, since the getter substitutes it for a
                // null field.
                return previewImage ?? EmptyBitmap;
            }
            set
            {
                if (previewImage != value)
                {
                    previewImage = value;
                    Raise(_ => PreviewImage);
                }
            }
        }

        /// <summary>
        /// Always 2, the placeholder's width, whatever preview image has been set.
        /// </summary>
        public int EmptyImageWidth
        {
            get
            {
                return EmptyBitmap.Width;
            }
        }
    }
}
