using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Represents implicit markup entity type which has 3D location.
    /// Viewdependent data is calculated using camera location and it's directions.
    /// Graphical resources are included in the entity.
    /// </summary>
    public class PerspectiveViewDependentMarkupEntity : MarkupEntity
    {
        private readonly Dictionary<int, MarkupSegments2> viewSegments2ById;
        private readonly Dictionary<int, MarkupText2> viewTextsById;
        private int dictionaryId;

        /// <summary>
        /// Angle and camera frame are set once here; stored segments and texts belong to this one
        /// perspective view.
        /// </summary>
        public PerspectiveViewDependentMarkupEntity(double cameraAngle, Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, PositionVector? position)
        {   
            CameraAngle = cameraAngle;
            CameraLocation = cameraLocation;
            CameraDirection = cameraDirection;
            CameraUpVector = cameraUpVector;
            Position = position;
            this.viewSegments2ById = new Dictionary<int, MarkupSegments2>();
            this.viewTextsById = new Dictionary<int, MarkupText2>();
            this.dictionaryId = 0;
        }

        /// <summary>
        /// The angle of the camera.
        /// </summary>
        public double CameraAngle { get; private set; }

        /// <summary>
        /// The location of the camera.
        /// </summary>
        public Vector3 CameraLocation { get; private set; }

        /// <summary>
        /// The direction of the camera.
        /// </summary>
        public UnitVector3 CameraDirection { get; private set; }

        /// <summary>
        /// The up vector of the camera.
        /// </summary>
        public UnitVector3 CameraUpVector { get; private set; }

        /// <summary>
        /// Collection which contains all the IDs of the contained Segments.
        /// </summary>
        public IEnumerable<int> ViewSegments2IdCollection
        {
            // The dictionary's live key collection is returned, so it reflects later additions and
            // breaks an enumeration in progress if one happens.
            get
            {
                return this.viewSegments2ById.Keys;
            }
        }

        /// <summary>
        /// Collection which contains all the IDs of the contained Texts.
        /// </summary>
        public IEnumerable<int> ViewTextsIdCollection
        {
            get
            {
                return this.viewTextsById.Keys;
            }
        }

        /// <summary>
        /// Adds segments which are after visibility check is made for the given camera.
        /// </summary>
        /// <param name="segments">The segments.</param>
        public int AddViewSegments2(IEnumerable<Segment2> segments)
        {
            // Copied only for counting; the original sequence is what MarkupSegments2 receives, so
            // it is enumerated a second time.
            var segmentsList = new List<Segment2>(segments);

            // Wrong think here will add only empty line.
            if (segmentsList.Count <= 0)
            {
                // Empty input stores nothing and returns -1, which no stored id can equal; null
                // input throws from the list constructor.
                return -1;
            }

            // One counter serves segments and texts, so ids never repeat between them and start at
            // 1. Example: text, segments, text gives 1, 2, 3.
            this.viewSegments2ById.Add(++this.dictionaryId, new MarkupSegments2(segments));
            return this.dictionaryId;
        }

        /// <summary>
        /// Returns segments which are after visibility check is made for the given camera.
        /// </summary>
        /// <param name="segmentsId">The ID of the segments.</param>
        public IEnumerable<Segment2> GetViewSegments2(int segmentsId)
        {
            // Unknown ids yield a fresh empty list, never null.
            return this.viewSegments2ById.ContainsKey(segmentsId) ? this.viewSegments2ById[segmentsId].Segments : new List<Segment2>();
        }

        /// <summary>
        /// Adds text which are calculated in the 3D context and translated and calculated in 2D.
        /// </summary>
        /// <param name="offset">The offset of the text.</param>
        /// <param name="text">The given string.</param>
        public int AddViewText(Vector2 offset, string text)
        {
            // Null text returns -1 without advancing the counter; empty strings are stored.
            if (text == null)
            {
                return -1;
            }

            this.viewTextsById.Add(++this.dictionaryId, new MarkupText2(offset, text));
            return this.dictionaryId;
        }

        /// <summary>
        /// Returns text which are calculated in the 3D context and translated and calculated in 2D.
        /// </summary>
        /// <param name="textId">The ID of the text.</param>
        /// <param name="offset">The offset of the text.</param>
        /// <param name="text">The given string.</param>
        public bool GetViewText(int textId, out Vector2 offset, out string text)
        {
            // Out parameters must be set on every path, so a missing id reports false with a
            // default vector and null text.
            if (!this.viewTextsById.ContainsKey(textId))
            {
                offset = new Vector2();
                text = null;
                return false;
            }

            offset = this.viewTextsById[textId].Offset;
            text = this.viewTextsById[textId].Text;
            return true;
        }
    }
}
