/*
 * Builds the markup for a distance measurement between two picks. CreateGraphics asks the subclass
 * for the two measurement points. It then puts a text label at their midpoint, an optional 2D text
 * outline and a state-dependent set of 3D segments into one MarkupEntityMultiMaterial. When the
 * subclass rejects the picks, it returns only the illegal-pick graphics or null. Subclasses supply
 * GetMeasurementPoints and narrow CanCreateGraphics to the pick result types they handle. They may
 * also override any drawing step, such as the extension line and alignment indicator, which are
 * empty here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tekla.BIM.Quantities;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.MeasurementGraphics;

namespace Tekla.Reviewer.Services.MeasurementGraphics.Providers
{
    internal abstract class MeasurementGraphicsProvider : IMeasurementGraphicsProvider
    {
        /// <summary>
        /// These pick types are reported through SupportedStartPickTypes and SupportedEndPickTypes,
        /// but CanCreateGraphics here does not consult them.
        /// </summary>
        private readonly PickTypes _startPickTypes;
        private readonly PickTypes _endPickTypes;

        public abstract bool GetMeasurementPoints(PickResult startPick, PickResult endPick, out Vector3 measureStart, out Vector3 measureEnd);

        protected MeasurementGraphicsProvider(PickTypes startPickTypes, PickTypes endPickTypes)
        {
            _startPickTypes = startPickTypes;
            _endPickTypes = endPickTypes;
        }

        /// <summary>
        /// Only checks for nulls, and subclasses add their own pick type checks on top of this.
        /// </summary>
        public virtual bool CanCreateGraphics(PickResult startPick, PickResult endPick)
        {
            return startPick != null && endPick != null;
        }

        #region Public Implementation

        public PickTypes SupportedStartPickTypes
        {
            get { return _startPickTypes; }
        }

        public PickTypes SupportedEndPickTypes
        {
            get { return _endPickTypes; }
        }

        public virtual MarkupEntityMultiMaterial CreateGraphics(PickResult startPick, PickResult endPick, MeasurementGraphicsState state, LengthUnit unitType, string format)
        {
            if (startPick == null) throw new ArgumentNullException("startPick");
            if (endPick == null) throw new ArgumentNullException("endPick");

            // Stays null when the picks are rejected and no illegal graphics are produced, so
            // callers get null rather than an empty entity.
            MarkupEntityMultiMaterial graphics = null;
            Vector3 measureStart, measureEnd;

            // A false return means the points are not usable for a distance, and their out values
            // are then ignored.
            if (GetMeasurementPoints(startPick, endPick, out measureStart, out measureEnd))
            {
                var graphicsPosition = GetPosition(measureStart, measureEnd);
                var distanceText = GetDistanceText(measureStart, measureEnd, state, unitType, format);
                var textOffset = GetTextOffset(distanceText, state);

                var brickGraphics2D = new List<Segment2>(Get2DGraphics(measureStart, measureEnd, state, unitType, format));
                var brickGraphics3D = new List<Segment3>(Get3DGraphics(measureStart, measureEnd, startPick, endPick, state));

                graphics = new MarkupEntityMultiMaterial(null);

                // Empty segment lists are not added, so an entity may hold only text or only
                // segments.
                if (brickGraphics2D.Count > 0)
                {
                    graphics.AddSegments2(graphicsPosition, brickGraphics2D);
                }

                if (brickGraphics3D.Count > 0)
                {
                    graphics.AddSegments3(brickGraphics3D);
                }

                // A null offset, which GetTextOffset returns for Preset, leaves the entity without
                // a label.
                if (textOffset.HasValue)
                {
                    graphics.AddMarkupText(graphicsPosition, textOffset.Value, distanceText);
                }

            }
            else
            {
                // Here the entity is created only when the illegal graphics are non-empty, which
                // in this class happens only in the PreviewSnapped state.
                var brickGraphics3D = new List<Segment3>(Get3DIllegalGraphics(startPick, endPick, state));

                if (brickGraphics3D.Count > 0)
                {
                    graphics = new MarkupEntityMultiMaterial(null);
                    graphics.AddSegments3(brickGraphics3D);
                }
            }

            return graphics;
        }

        #endregion

        #region 3D Segments And Theirs Specific Implementations

        /// <summary>
        /// Composes the 3D parts by state. The two preview states draw the same parts, with only
        /// the start pick highlighted. Final drops highlighting and the alignment indicator, and
        /// FinalSelected highlights both picks. Any other state, such as Preset, yields an empty
        /// list.
        /// </summary>
        protected virtual IEnumerable<Segment3> Get3DGraphics(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            var brickGraphics3D = new List<Segment3>();

            switch (state)
            {
                case MeasurementGraphicsState.PreviewFloating:

                    brickGraphics3D.AddRange(Get3DGraphicsHighlightPick(startPick, state));
                    brickGraphics3D.AddRange(Get3DGraphicsExtensionLine(measureStart, measureEnd, startPick, endPick, state));
                    brickGraphics3D.AddRange(Get3DGraphicsAlignmentIndicator(measureStart, measureEnd, startPick, endPick, state));
                    brickGraphics3D.AddRange(Get3DGraphicsDimentionLine(measureStart, measureEnd, startPick, endPick, state));

                    break;

                case MeasurementGraphicsState.PreviewSnapped:

                    brickGraphics3D.AddRange(Get3DGraphicsHighlightPick(startPick, state));
                    brickGraphics3D.AddRange(Get3DGraphicsExtensionLine(measureStart, measureEnd, startPick, endPick, state));
                    brickGraphics3D.AddRange(Get3DGraphicsAlignmentIndicator(measureStart, measureEnd, startPick, endPick, state));
                    brickGraphics3D.AddRange(Get3DGraphicsDimentionLine(measureStart, measureEnd, startPick, endPick, state));

                    break;

                case MeasurementGraphicsState.Final:

                    brickGraphics3D.AddRange(Get3DGraphicsExtensionLine(measureStart, measureEnd, startPick, endPick, state));
                    brickGraphics3D.AddRange(Get3DGraphicsDimentionLine(measureStart, measureEnd, startPick, endPick, state));

                    break;

                case MeasurementGraphicsState.FinalSelected:

                    brickGraphics3D.AddRange(Get3DGraphicsHighlightPick(startPick, state));
                    brickGraphics3D.AddRange(Get3DGraphicsHighlightPick(endPick, state));
                    brickGraphics3D.AddRange(Get3DGraphicsExtensionLine(measureStart, measureEnd, startPick, endPick, state));
                    brickGraphics3D.AddRange(Get3DGraphicsAlignmentIndicator(measureStart, measureEnd, startPick, endPick, state));
                    brickGraphics3D.AddRange(Get3DGraphicsDimentionLine(measureStart, measureEnd, startPick, endPick, state));

                    break;
            }

            return brickGraphics3D;
        }

        /// <summary>
        /// Only a snapped preview shows anything for rejected picks: the start pick is highlighted.
        /// </summary>
        protected virtual IEnumerable<Segment3> Get3DIllegalGraphics(PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            if (state == MeasurementGraphicsState.PreviewSnapped)
            {
                var brickGraphics3D = new List<Segment3>();
                brickGraphics3D.AddRange(Get3DGraphicsHighlightPick(startPick, state));
                return brickGraphics3D;
            }
            return Enumerable.Empty<Segment3>();
        }

        /// <summary>
        /// A plane takes priority over a line segment, which takes priority over a point, and a
        /// pick with none of these gives no highlight.
        /// </summary>
        protected virtual IEnumerable<Segment3> Get3DGraphicsHighlightPick(PickResult pick, MeasurementGraphicsState state)
        {
            if (pick.Plane.HasValue)
            {
                // The plane highlight is placed at the picked point, so a plane pick must also
                // carry a point.
                return new List<Segment3>(GraphicsHelper.GeneratePlaneHighlight(pick.Point.Value, pick.Plane.Value.Normal));
            }
            else if (pick.LineSegment.HasValue)
            {
                // The picked edge itself is drawn as the highlight.
                return new List<Segment3> { pick.LineSegment.Value };
            }
            else if (pick.Point.HasValue)
            {
                return new List<Segment3>(GraphicsHelper.GeneratePointHighlight(pick.Point.Value));
            }

            return Enumerable.Empty<Segment3>();
        }

        protected virtual IEnumerable<Segment3> Get3DGraphicsExtensionLine(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            return Enumerable.Empty<Segment3>();
        }

        protected virtual IEnumerable<Segment3> Get3DGraphicsAlignmentIndicator(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            return Enumerable.Empty<Segment3>();
        }

        /// <summary>
        /// A floating preview draws a dashed line without arrows, and a snapped preview adds
        /// arrowheads at both ends. Both final states use a solid line with arrowheads, and other
        /// states draw nothing.
        /// </summary>
        protected virtual IEnumerable<Segment3> Get3DGraphicsDimentionLine(Vector3 measureStart, Vector3 measureEnd, PickResult startPick, PickResult endPick, MeasurementGraphicsState state)
        {
            var brickGraphics3D = new List<Segment3>();

            switch (state)
            {
                case MeasurementGraphicsState.PreviewFloating:
                    brickGraphics3D.AddRange(GraphicsHelper.GenerateDashedLine(measureStart, measureEnd));
                    break;

                case MeasurementGraphicsState.PreviewSnapped:
                    brickGraphics3D.AddRange(GraphicsHelper.GenerateDashedLine(measureStart, measureEnd));
                    brickGraphics3D.AddRange(GraphicsHelper.GenerateArrow(measureEnd, measureStart));
                    brickGraphics3D.AddRange(GraphicsHelper.GenerateArrow(measureStart, measureEnd));
                    break;

                case MeasurementGraphicsState.Final:
                case MeasurementGraphicsState.FinalSelected:
                    brickGraphics3D.AddRange(GraphicsHelper.GenerateSolidLine(measureStart, measureEnd));
                    brickGraphics3D.AddRange(GraphicsHelper.GenerateArrow(measureEnd, measureStart));
                    brickGraphics3D.AddRange(GraphicsHelper.GenerateArrow(measureStart, measureEnd));
                    break;
            }

            return brickGraphics3D;
        }

        #endregion

        #region 2D Segments And Theirs Specific Implementations

        /// <summary>
        /// Only FinalSelected gets a 2D outline, built with OutlinedTextOffset, the same offset
        /// GetTextOffset gives that state, so the outline frames the label.
        /// </summary>
        protected virtual IEnumerable<Segment2> Get2DGraphics(Vector3 measureStart, Vector3 measureEnd, MeasurementGraphicsState state, LengthUnit unitType, string format)
        {
            if (state == MeasurementGraphicsState.FinalSelected)
            {
                var text = GetDistanceText(measureStart, measureEnd, state, unitType, format);
                return GraphicsHelper.GenerateTextOutline(text, GraphicsHelper.OutlinedTextOffset(text));
            }
            return Enumerable.Empty<Segment2>();
        }

        #endregion

        #region Virtual Members

        protected virtual PositionVector GetPosition(Vector3 measureStart, Vector3 measureEnd)
        {
            // Midpoint of the two points, so (0,0,0) and (2,4,6) give (1,2,3).
            return new PositionVector((measureStart + (measureEnd - measureStart) / 2));
        }

        protected virtual string GetDistanceText(Vector3 measureStart, Vector3 measureEnd, MeasurementGraphicsState state, LengthUnit unitType, string format)
        {
            // Preset shows no distance. Other states format the straight-line distance in the
            // requested unit and format string with the invariant culture, so the text does not
            // vary with the user's locale.
            if (state != MeasurementGraphicsState.Preset)
            {
                return new Length(DistanceVector3.DistanceTo(measureStart, measureEnd)).ToString(unitType, format, CultureInfo.InvariantCulture);
            }
            return string.Empty;
        }

        protected virtual Vector2? GetTextOffset(string text, MeasurementGraphicsState state)
        {
            // The offset decides whether and how the label is drawn. Null for Preset suppresses
            // it, FinalSelected uses the outlined offset that matches the 2D outline, and every
            // other state uses the plain offset.
            switch (state)
            {
                case MeasurementGraphicsState.Preset:
                    return null;

                case MeasurementGraphicsState.FinalSelected:
                    return GraphicsHelper.OutlinedTextOffset(text);

                default:
                    return GraphicsHelper.TextOffset(text);
            }
        }

        #endregion
    }
}
