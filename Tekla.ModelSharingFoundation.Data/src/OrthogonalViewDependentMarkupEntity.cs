using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Represents implicit markup entity type which has 3D location.
    /// Viewdependent data is calculated using camera location and it's directions.
    /// Graphical resources are included in the entity.
    /// </summary>
    public class OrthogonalViewDependentMarkupEntity : MarkupEntity
    {
        /// <summary>
        /// Keyed by ids from dictionaryId; texts live in a separate dictionary, so segment ids and
        /// text ids interleave.
        /// </summary>
        private readonly Dictionary<int, MarkupSegments2> viewSegments2ById;
        private readonly Dictionary<int, MarkupText2> viewTexts2ById;
        private int dictionaryId;

        /// <summary>
        /// The scale and camera frame are fixed at construction; every later segment and text is
        /// held in this camera's 2D space.
        /// </summary>
        public OrthogonalViewDependentMarkupEntity(double cameraScale, Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, PositionVector? position)
        {   
            CameraScale = cameraScale;
            CameraLocation = cameraLocation;
            CameraDirection = cameraDirection;
            CameraUpVector = cameraUpVector;
            Position = position;
            this.viewSegments2ById = new Dictionary<int, MarkupSegments2>();
            this.viewTexts2ById = new Dictionary<int, MarkupText2>();
            this.dictionaryId = 0;
        }

        /// <summary>
        /// The scale of the camera.
        /// </summary>
        public double CameraScale { get; private set; }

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
            // Returns the live key collection of the dictionary, so later additions show up in it
            // and adding while a caller enumerates it throws.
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
                return this.viewTexts2ById.Keys;
            }
        }

        /// <summary>
        /// Adds segments which are after visibility check is made for the given camera.
        /// </summary>
        /// <param name="segments">The segments.</param>
        public int AddViewSegments2(IEnumerable<Segment2> segments)
        {
            // The input is copied into a list only to count it; the stored MarkupSegments2
            // receives the original sequence, so a lazily produced sequence is enumerated again
            // there.
            var segmentsList = new List<Segment2>(segments);

            // Wrong think here will add only empty line.
            if (segmentsList.Count <= 0)
            {
                // An empty sequence is not stored and returns -1, which never collides with a real
                // id because ids start at 1; a null sequence throws from the list constructor
                // instead.
                return -1;
            }

            // Segments and texts draw ids from the same counter, so an id is unique across both
            // dictionaries and the first id handed out is 1. Example: segments, then text, then
            // segments yield 1, 2, 3.
            this.viewSegments2ById.Add(++this.dictionaryId, new MarkupSegments2(segments));
            return this.dictionaryId;
        }

        /// <summary>
        /// Returns segments which are after visibility check is made for the given camera.
        /// </summary>
        /// <param name="segmentsId">The ID of the segments.</param>
        public IEnumerable<Segment2> GetViewSegments2(int segmentsId)
        {
            // An unknown id returns a new empty list rather than null, so callers can enumerate
            // without checking.
            return this.viewSegments2ById.ContainsKey(segmentsId) ? this.viewSegments2ById[segmentsId].Segments : new List<Segment2>();
        }

        /// <summary>
        /// Adds text which are calculated in the 3D context and translated and calculated in 2D.
        /// </summary>
        /// <param name="offset">The offset of the text.</param>
        /// <param name="text">The given string.</param>
        public int AddViewText(Vector2 offset, string text)
        {
            // Null text is rejected with -1 and consumes no id, while an empty string is stored
            // normally.
            if (text == null)
            {
                return -1;
            }

            this.viewTexts2ById.Add(++this.dictionaryId, new MarkupText2(offset, text));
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
            // On a missing id the out values are still assigned, as C# requires, with a default
            // vector and null text.
            if (!this.viewTexts2ById.ContainsKey(textId))
            {
                offset = new Vector2();
                text = null;
                return false;
            }

            offset = this.viewTexts2ById[textId].Offset;
            text = this.viewTexts2ById[textId].Text;
            return true;
        }
    }
}
