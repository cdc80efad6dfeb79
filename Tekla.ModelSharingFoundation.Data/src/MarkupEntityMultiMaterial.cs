/*
 * Keeps three groups of markup for one entity: 3D segment sets, 2.5D segment sets placed at a
 * position, and text labels with a position and 2D offset. Each Add method stores one item under a
 * new integer id and returns it, and the matching Get method looks that id up. The three Id
 * collections list the ids held by each group. One counter numbers all three groups, so an id
 * names one item in one group.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    public class MarkupEntityMultiMaterial : MarkupEntity
    {
        private readonly Dictionary<int, MarkupSegments3> segments3ById;
        private readonly Dictionary<int, MarkupSegments25> segments25ById;
        private readonly Dictionary<int, MarkupText25> textsById;
        /// <summary>
        /// Last id handed out. It starts at 0 and is pre-incremented, so the first stored item gets
        /// 1 and the next gets 2, whatever their kinds.
        /// </summary>
        private int dictionaryId;

        public MarkupEntityMultiMaterial(PositionVector? position)
        {
            Position = position;
            segments3ById = new Dictionary<int, MarkupSegments3>();
            segments25ById = new Dictionary<int, MarkupSegments25>();
            textsById = new Dictionary<int, MarkupText25>();

            dictionaryId = 0;
        }


        public IEnumerable<int> Segments3IdCollection
        {
            get { return segments3ById.Keys; }
        }

        public IEnumerable<int> Segments2IdCollection
        {
            get { return segments25ById.Keys; }
        }

        public IEnumerable<int> MarkupTextsIdCollection
        {
            get { return textsById.Keys; }
        }

        #region Methods

        public int AddSegments3(IEnumerable<Segment3> segments)
        {
            // The list is built only to count the items. A null argument makes the List
            // constructor throw ArgumentNullException, and an empty sequence is refused with -1
            // without storing anything.
            var segments3List = new List<Segment3>(segments);
            if (segments3List.Count <= 0)
            {
                return -1;
            }

            segments3ById.Add(++dictionaryId, new MarkupSegments3(segments));
            return dictionaryId;
        }

        public IEnumerable<Segment3> GetSegments3(int segmentsId)
        {
            // An unknown id, including -1 from a refused add, yields an empty sequence rather than
            // an exception.
            if (!segments3ById.ContainsKey(segmentsId))
                return new List<Segment3>();

            return segments3ById[segmentsId].Segments;
        }

        public int AddSegments2(PositionVector location, IEnumerable<Segment2> segments)
        {
            var segments2List = new List<Segment2>(segments);
            if (segments2List.Count <= 0)
            {
                return -1;
            }

            segments25ById.Add(++dictionaryId, new MarkupSegments25(location, segments));
            return dictionaryId;
        }

        public IEnumerable<Segment2> GetSegments2(int segmentsId, out PositionVector location)
        {
            if (!segments25ById.ContainsKey(segmentsId))
            {
                location = new PositionVector();
                return new List<Segment2>();
            }

            location = segments25ById[segmentsId].Position;
            return segments25ById[segmentsId].Segments;
        }
        
        public int AddMarkupText(PositionVector location, Vector2 offset, string text)
        {
            // Only null text is refused with -1; an empty string is stored and gets an id.
            if (text == null)
            {
                return -1;
            }

            textsById.Add(++dictionaryId, new MarkupText25(location, offset, text));
            return dictionaryId;
        }

        public bool GetMarkupText(int textId, out PositionVector location, out Vector2 offset, out string text)
        {
            // For an unknown id this returns false, sets location and offset to defaults and sets
            // text to null.
            if (!textsById.ContainsKey(textId))
            {
                location = new PositionVector();
                offset = new Vector2();
                text = null;
                return false;
            }

            location = textsById[textId].Position;
            offset = textsById[textId].Offset;
            text = textsById[textId].Text;

            return true;
        }

        #endregion
    }
}
