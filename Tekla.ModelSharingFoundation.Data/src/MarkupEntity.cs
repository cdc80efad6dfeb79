/*
 * Base type for markup objects, holding an optional PositionVector that derived classes set.
 * Nested internal classes carry the drawable parts: segment lists in Segment3 or Segment2 form,
 * text with a Vector2 offset, and variants of both tied to a PositionVector.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    public abstract class MarkupEntity
    {
        internal class MarkupSegments3
        {
            public MarkupSegments3(IEnumerable<Segment3> segments)
            {
                // Copying into a new List and wrapping it read-only enumerates the input once and
                // keeps later changes to the caller's sequence out. It also throws
                // ArgumentNullException for a null argument.
                Segments = new List<Segment3>(segments).AsReadOnly();
            }

            public IEnumerable<Segment3> Segments { get; private set; }
        }

        internal class MarkupSegments2
        {
            public MarkupSegments2(IEnumerable<Segment2> segments)
            {
                Segments = new List<Segment2>(segments).AsReadOnly();
            }

            public IEnumerable<Segment2> Segments { get; private set; }
        }

        internal class MarkupText2
        {
            public MarkupText2(Vector2 offset, string text)
            {
                Offset = offset;
                Text = text;
            }

            public Vector2 Offset { get; private set; }
            public string Text { get; private set; }
        }

        internal class MarkupSegments25
        {
            public MarkupSegments25(PositionVector position, IEnumerable<Segment2> segments)
            {
                Position = position;
                Segments = new List<Segment2>(segments).AsReadOnly();
            }

            public PositionVector Position { get; private set; }
            public IEnumerable<Segment2> Segments { get; private set; }
        }

        internal class MarkupText25
        {
            public MarkupText25(PositionVector position, Vector2 offset, string text)
            {
                Position = position;
                Offset = offset;
                Text = text;
            }

            public PositionVector Position { get; private set; }
            public Vector2 Offset { get; private set; }
            public string Text { get; private set; }
        }

        /// <summary>
        /// Null means no position has been set; only this class and its subclasses can assign it.
        /// </summary>
        public PositionVector? Position { get; protected set; }
    }
}
