/*
 * Represents a markup drawn over a 3D view: a camera, a set of 3D segments as marks, and a color
 * that defaults to red. Each setter calls Raise only on an actual change.
 */
using System.Diagnostics;
using System.Drawing;
using System.Xml.Serialization;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Common.Geometry;
using Tekla.Reviewer.Primitives.XmlFomatters;

namespace Tekla.Reviewer.Primitives
{
    [DebuggerDisplay("Marks[{Marks.Length}]")]
    public sealed class Redline : Primitive
    {
        public static readonly string LibraryName = "redlines";

        private Color color;

        private Camera camera = new Camera();

        private Segment3[] marks = new Segment3[0];

        public Redline()
            : base(CreateIdentifier(LibraryName))
        {
            color = Color.Red;
        }

        public Camera Camera
        {
            get
            {
                return camera;
            }
            set
            {
                // The camera object is never replaced: values are copied into the instance created
                // with this redline, so references handed out earlier keep tracking it. A null
                // value is ignored.
                if (!camera.Equals(value) && value != null)
                {
                    camera.CopyFrom(value);
                    Raise(_ => Camera);
                }
            }
        }

        [XmlElement(Type = typeof(Segment3XmlFormatter))]
        public Segment3[] Marks
        {
            get
            {
                return marks;
            }
            set
            {
                if (marks != value)
                {
                    // Null becomes an empty array, so Marks and Marks.Length never hit a null.
                    marks = value ?? new Segment3[0];
                    Raise(_ => Marks);
                }
            }
        }

        [XmlElement(Type = typeof(ColorXmlFormatter))]
        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                // Color is a struct, so this compares values, not references.
                if (color != value)
                {
                    color = value;
                    Raise(_ => Color);
                }
            }
        }
    }
}
