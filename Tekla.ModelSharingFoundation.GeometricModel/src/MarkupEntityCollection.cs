/*
 * Keeps every markup entity attached to one geometric model and forwards attach, detach, state and
 * material calls to a MarkupEntityRedlines object, while keeping its own per-entity caches: each
 * entity's current state (Normal, Highlighted or Selected), a bounding sphere over its 3D
 * segments, a lazily built overall bounding box, and text sizes measured per text id and state.
 * The hit-test methods cast a view ray from a screen position and return the markup point, segment
 * or text label nearest on screen that lies within the given clipping planes. MarkupEntityPick
 * tests each multi-material entity against area-pick planes. 2D segments and text offsets are in
 * view pixels and are placed in the world at a 3D anchor using the delta vectors of the view
 * projection. Text sizes are measured when an entity is attached, using the fonts given to
 * SetMarkupEntityStateDefaultMaterialText, so text materials for all three states must be set
 * before an entity with texts is attached.
 */
namespace Tekla.ModelSharingFoundation.GeometricModel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.ModelSharingFoundation.Data.Interop;
    using Tekla.ModelSharingFoundation.Data.Primitives;

    /// <summary>
    /// Class containing all markups for a particular geometric model
    /// </summary>
    internal class MarkupEntityCollection
    {
        /// <summary>
        /// Every attached entity; AttachMarkupEntity rejects duplicates and DetachMarkupEntity
        /// rejects unknown ones, so this set decides membership.
        /// </summary>
        private readonly HashSet<MarkupEntity> markupEntities = new HashSet<MarkupEntity>();

        /// <summary>
        /// Counterpart that receives every attach, detach, state and material call; each public
        /// method here forwards to it before or while updating its own caches.
        /// </summary>
        private readonly MarkupEntityRedlines markupEntityRedlines;

        /// <summary>
        /// Entry only for entities with at least one 3D segment, because
        /// CalculateMarkupBoundingSphere returns null otherwise. Used to narrow the 3D segment hit
        /// tests and to test area picks quickly.
        /// </summary>
        private readonly Dictionary<MarkupEntity, BoundingSphere> boundingSpheresByMarkup =
            new Dictionary<MarkupEntity, BoundingSphere>();

        /// <summary>
        /// Markup, then text id, then state, mapped to (width, height) from WPF FormattedText.
        /// Filled by StoreTextScreenSize on attach and dropped on detach; hit tests and area picks
        /// look up the size for the entity's current state.
        /// </summary>
        private readonly Dictionary<MarkupEntity, Dictionary<int, Dictionary<MarkupEntityState, Tuple<double, double>>>>
            textScreenSizesByMarkup =
                new Dictionary<MarkupEntity, Dictionary<int, Dictionary<MarkupEntityState, Tuple<double, double>>>>();

        /// <summary>
        /// Cached union of all markup boxes. Null means not yet built; AttachMarkupEntity only
        /// extends it when it already exists, and DetachMarkupEntity clears it because a box cannot
        /// be shrunk by one entity.
        /// </summary>
        private AxisAlignedBox3? boundingBox;

        /// <summary>
        /// Each attached entity sits in exactly one of the three sets; the constructor creates all
        /// three, so indexing with Normal, Highlighted or Selected never fails.
        /// </summary>
        private readonly Dictionary<MarkupEntityState, HashSet<MarkupEntity>> markupEntitysByState =
            new Dictionary<MarkupEntityState, HashSet<MarkupEntity>>();

        /// <summary>
        /// Font per state, recorded by SetMarkupEntityStateDefaultMaterialText. StoreTextScreenSize
        /// indexes all three states, so a missing entry makes attaching a text-bearing entity throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<MarkupEntityState, MarkupFont> markupFontsByState =
            new Dictionary<MarkupEntityState, MarkupFont>();

        /// <summary>
        /// Creates the redlines counterpart for the given geometric model and the three empty state
        /// sets.
        /// </summary>
        public MarkupEntityCollection(Data.Interop.GeometricModel geometricModel)
        {
            markupEntityRedlines = new MarkupEntityRedlines(geometricModel);

            // The three sets must exist before any attach, state change or state query, since
            // those index them directly.
            markupEntitysByState[MarkupEntityState.Normal] = new HashSet<MarkupEntity>();
            markupEntitysByState[MarkupEntityState.Highlighted] = new HashSet<MarkupEntity>();
            markupEntitysByState[MarkupEntityState.Selected] = new HashSet<MarkupEntity>();
        }

        /// <summary>
        /// Returns the internal set itself, so callers see later attaches and detaches; changing
        /// the collection while a caller enumerates makes that enumeration throw.
        /// </summary>
        public IEnumerable<MarkupEntity> MarkupEntities
        {
            get { return markupEntities; }
        }

        /// <summary>
        /// Live view of the entities currently in the Normal state; every newly attached entity
        /// starts here.
        /// </summary>
        public IEnumerable<MarkupEntity> MarkupEntitysNormal
        {
            get { return markupEntitysByState[MarkupEntityState.Normal]; }
        }

        public IEnumerable<MarkupEntity> MarkupEntitysHighlighted
        {
            get { return markupEntitysByState[MarkupEntityState.Highlighted]; }
        }

        public IEnumerable<MarkupEntity> MarkupEntitysSelected
        {
            get { return markupEntitysByState[MarkupEntityState.Selected]; }
        }

        /// <summary>
        /// Builds an axis-aligned box from a zero-size box at the entity's Position (if any) merged
        /// with both ends of every 3D segment. 2D segments and texts are ignored, since their world
        /// size depends on the view. Returns null when there is neither a position nor a 3D
        /// segment. For example, position (1,2,3) and one segment from (0,0,0) to (4,0,0) give X
        /// from 0 to 4, Y from 0 to 2 and Z from 0 to 3.
        /// </summary>
        public static AxisAlignedBox3? CalculateMarkupBoundingBox(MarkupEntity markupEntity)
        {
            AxisAlignedBox3? boundingBox = null;

            if (markupEntity.Position.HasValue)
            {
                Vector3 v = (Vector3) markupEntity.Position.Value;

                boundingBox = new AxisAlignedBox3(v.X, v.X, v.Y, v.Y, v.Z, v.Z);
            }

            // Only multi-material markups carry 3D segments; for any other entity the list stays
            // empty and the result depends on Position alone.
            List<Segment3> segments = new List<Segment3>();
            if (markupEntity is MarkupEntityMultiMaterial)
            {
                MarkupEntityMultiMaterial multiMarkup = markupEntity as MarkupEntityMultiMaterial;

                foreach (int id in multiMarkup.Segments3IdCollection)
                {
                    segments.AddRange(multiMarkup.GetSegments3(id));
                }
            }

            foreach (Segment3 newSegment in segments)
            {
                // Once a box exists, each segment end is merged in as a point.
                if (boundingBox.HasValue)
                {
                    boundingBox = boundingBox.Value.MergeWith(newSegment.NegativeEnd);
                    boundingBox = boundingBox.Value.MergeWith(newSegment.PositiveEnd);
                }
                else
                {
                    // No position and this is the first segment: the box starts as the negative
                    // end and is then widened to cover the positive end.
                    boundingBox = new AxisAlignedBox3(newSegment.NegativeEnd.X, newSegment.NegativeEnd.X,
                        newSegment.NegativeEnd.Y, newSegment.NegativeEnd.Y, newSegment.NegativeEnd.Z,
                        newSegment.NegativeEnd.Z);
                    boundingBox =
                        boundingBox.Value.MergeWith(new AxisAlignedBox3(newSegment.PositiveEnd.X,
                                                                        newSegment.PositiveEnd.X,
                                                                        newSegment.PositiveEnd.Y,
                                                                        newSegment.PositiveEnd.Y,
                                                                        newSegment.PositiveEnd.Z,
                                                                        newSegment.PositiveEnd.Z));
                }
            }

            return boundingBox;
        }

        /// <summary>
        /// Builds the box on first use from every attached entity and caches it. When no entity has
        /// a position or 3D segment the result stays null and is rebuilt on each call.
        /// </summary>
        public AxisAlignedBox3? GetBoundingBox()
        {
            if (!boundingBox.HasValue)
            {
                foreach (MarkupEntity markupEntity in markupEntities)
                {
                    AxisAlignedBox3? boundingBoxMarkup = CalculateMarkupBoundingBox(markupEntity);
                    boundingBox = boundingBox.MergeWith(boundingBoxMarkup);
                }
            }

            return boundingBox;
        }

        /// <summary>
        /// Membership test on the set of attached entities; state does not matter.
        /// </summary>
        public bool Contains(MarkupEntity markupEntity)
        {
            return markupEntities.Contains(markupEntity);
        }

        /// <summary>
        /// Forwarded unchanged to the redlines object; nothing is cached here.
        /// </summary>
        public void SetMarkupEntityStatePlacementBitmap(MarkupEntityState markupEntityState, Image bitmap)
        {
            markupEntityRedlines.SetMarkupEntityStatePlacementBitmap(markupEntityState, bitmap);
        }

        /// <summary>
        /// Forwarded unchanged; line colour and width for 3D segments in the given state.
        /// </summary>
        public void SetMarkupEntityStateDefaultMaterialSegment3(MarkupEntityState markupEntityState, Color lineColor,
                                                                MarkupEntityLineWidth lineWidth)
        {
            markupEntityRedlines.SetMarkupEntityStateDefaultMaterialSegment3(markupEntityState, lineColor, lineWidth);
        }

        /// <summary>
        /// Forwarded unchanged; line colour and width for 2D screen segments in the given state.
        /// </summary>
        public void SetMarkupEntityStateDefaultMaterialSegment2(MarkupEntityState markupEntityState, Color lineColor,
                                                                MarkupEntityLineWidth lineWidth)
        {
            markupEntityRedlines.SetMarkupEntityStateDefaultMaterialSegment2(markupEntityState, lineColor, lineWidth);
        }

        /// <summary>
        /// Besides forwarding, records the font so text sizes can be measured. Sizes are measured
        /// only when an entity is attached, so a later font change does not update texts already
        /// attached.
        /// </summary>
        public void SetMarkupEntityStateDefaultMaterialText(MarkupEntityState markupEntityState, Color textColor,
                                                            Color backgroundColor, int fontPixelSize, string fontName)
        {
            markupEntityRedlines.SetMarkupEntityStateDefaultMaterialText(
                markupEntityState, textColor, backgroundColor, fontPixelSize, fontName);

            markupFontsByState[markupEntityState] = new MarkupFont(fontPixelSize, fontName);
        }

        /// <summary>
        /// Throws ArgumentException for an entity already attached. The redlines object is told
        /// first; then the entity joins the set and the Normal state, the cached box grows if it
        /// exists, a bounding sphere is stored if the entity has 3D segments, and every text is
        /// measured for all three states.
        /// </summary>
        public void AttachMarkupEntity(MarkupEntity markupEntity)
        {
            if (markupEntities.Contains(markupEntity))
            {
                throw new ArgumentException("MarkupEntity already attached", "markupEntity");
            }

            markupEntityRedlines.AttachMarkupEntity(markupEntity);

            markupEntities.Add(markupEntity);
            markupEntitysByState[MarkupEntityState.Normal].Add(markupEntity);

            // When the box has not been built yet it stays null; the next GetBoundingBox call
            // includes this entity anyway.
            if (boundingBox.HasValue)
            {
                AxisAlignedBox3? boundingBoxMarkup = CalculateMarkupBoundingBox(markupEntity);
                boundingBox = boundingBox.MergeWith(boundingBoxMarkup);
            }

            // Null for entities without 3D segments, which then get no sphere entry and are
            // skipped by the 3D segment hit tests.
            BoundingSphere markupBoundingSphere = CalculateMarkupBoundingSphere(markupEntity);
            if (markupBoundingSphere != null)
            {
                boundingSpheresByMarkup[markupEntity] = markupBoundingSphere;
            }

            if (markupEntity is MarkupEntityMultiMaterial)
            {
                MarkupEntityMultiMaterial multiMarkup = markupEntity as MarkupEntityMultiMaterial;

                // Each text is measured with the Normal, Highlighted and Selected fonts, so all
                // three must have been set through SetMarkupEntityStateDefaultMaterialText.
                foreach (int id in multiMarkup.MarkupTextsIdCollection)
                {
                    PositionVector position;
                    Vector2 offset;
                    string text;
                    // Only the text is used here; the position and offset outputs are discarded.
                    multiMarkup.GetMarkupText(id, out position, out offset, out text);

                    StoreTextScreenSize(markupEntity, id, text);
                }
            }
        }

        /// <summary>
        /// Throws ArgumentException for an entity that is not attached. Removes it from the
        /// redlines object, the entity set, its state set and both caches, and clears the bounding
        /// box so the next GetBoundingBox rebuilds it from the remaining entities.
        /// </summary>
        public void DetachMarkupEntity(MarkupEntity markupEntity)
        {
            if (!markupEntities.Contains(markupEntity))
            {
                throw new ArgumentException("unknown MarkupEntity", "markupEntity");
            }

            markupEntityRedlines.DetachMarkupEntity(markupEntity);

            boundingBox = null;
            markupEntities.Remove(markupEntity);
            // The entity is in only one state set, so the first set that holds it is the one to
            // clear.
            if (markupEntitysByState[MarkupEntityState.Normal].Contains(markupEntity))
            {
                markupEntitysByState[MarkupEntityState.Normal].Remove(markupEntity);
            }
            else if (markupEntitysByState[MarkupEntityState.Highlighted].Contains(markupEntity))
            {
                markupEntitysByState[MarkupEntityState.Highlighted].Remove(markupEntity);
            }
            else if (markupEntitysByState[MarkupEntityState.Selected].Contains(markupEntity))
            {
                markupEntitysByState[MarkupEntityState.Selected].Remove(markupEntity);
            }

            // Sphere and text-size entries exist only for some entities, so each is removed only
            // when present.
            if (boundingSpheresByMarkup.ContainsKey(markupEntity))
            {
                boundingSpheresByMarkup.Remove(markupEntity);
            }

            if (textScreenSizesByMarkup.ContainsKey(markupEntity))
            {
                textScreenSizesByMarkup.Remove(markupEntity);
            }
        }

        /// <summary>
        /// Finds and removes the entity from its current state set, throwing ArgumentException when
        /// it is in none, before the redlines object is told, so an unknown entity never reaches
        /// it. Setting the state it already has removes and re-adds it with the same result.
        /// </summary>
        public void SetMarkupEntityState(MarkupEntity markupEntity, MarkupEntityState markupEntityState)
        {
            if (markupEntitysByState[MarkupEntityState.Normal].Contains(markupEntity))
            {
                markupEntitysByState[MarkupEntityState.Normal].Remove(markupEntity);
            }
            else if (markupEntitysByState[MarkupEntityState.Highlighted].Contains(markupEntity))
            {
                markupEntitysByState[MarkupEntityState.Highlighted].Remove(markupEntity);
            }
            else if (markupEntitysByState[MarkupEntityState.Selected].Contains(markupEntity))
            {
                markupEntitysByState[MarkupEntityState.Selected].Remove(markupEntity);
            }
            else
            {
                throw new ArgumentException("unknown MarkupEntity", "markupEntity");
            }

            markupEntityRedlines.SetMarkupEntityState(markupEntity, markupEntityState);

            // The entity ends in exactly one set, keeping the invariant GetMarkupEntityState
            // relies on.
            markupEntitysByState[markupEntityState].Add(markupEntity);
        }

        /// <summary>
        /// Checks Normal, then Highlighted, then Selected and returns the first set holding the
        /// entity; throws ArgumentException when it is in none, that is, when it is not attached.
        /// </summary>
        public MarkupEntityState GetMarkupEntityState(MarkupEntity markupEntity)
        {
            if (markupEntitysByState[MarkupEntityState.Normal].Contains(markupEntity))
            {
                return MarkupEntityState.Normal;
            }

            if (markupEntitysByState[MarkupEntityState.Highlighted].Contains(markupEntity))
            {
                return MarkupEntityState.Highlighted;
            }

            if (markupEntitysByState[MarkupEntityState.Selected].Contains(markupEntity))
            {
                return MarkupEntityState.Selected;
            }

            throw new ArgumentException("unknown MarkupEntity", "markupEntity");
        }

        /// <summary>
        /// Two phases. First the bounding spheres narrow the entities: every sphere the view ray
        /// passes through is kept, plus the one missed sphere nearest the ray. Then every 3D
        /// segment of those entities is tested, and the segment whose closest point to the ray lies
        /// nearest to viewPosition on screen wins. Returns null and sets distanceToHit to 1e+100
        /// when nothing is hit.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntitySegment3Orthogonal(
            ViewProjection viewProjection, Vector2 viewPosition, IEnumerable<DynamicClippingPlane> planes,
            out double distanceToHit)
        {
            // Best screen distance so far, in view units; 1e+100 acts as "no hit yet".
            double hitDistanceFirstMaterial = 1e+100;
            // Best gap of a missed sphere, measured as squared distance from ray to centre minus
            // squared radius.
            double hitDistanceSecondMatrial = 1e+100;
            MarkupEntityHitTestContext hitTestContext = null;

            // World ray through the screen position; every distance below is taken against it.
            Ray3 viewRay = viewProjection.PointAsRay(viewPosition);
            List<MarkupEntityMultiMaterial> boundingCandidates = new List<MarkupEntityMultiMaterial>();
            MarkupEntityMultiMaterial multiMaterialBoundingCandidate = null;
            foreach (
                KeyValuePair<MarkupEntity, BoundingSphere> boundingSphere in
                    boundingSpheresByMarkup)
            {
                MarkupEntityMultiMaterial multiMaterialMarkupEntity = boundingSphere.Key as MarkupEntityMultiMaterial;
                if (multiMaterialMarkupEntity != null)
                {
                    BoundingSphere sphere = boundingSphere.Value;

                    // dot1 projects the centre onto the ray; with a unit-length direction, origin
                    // + dot1 * direction is the foot of the perpendicular, and diffLength2 is the
                    // squared distance from the centre to the ray line.
                    Vector3 spherePoint = sphere.Center - viewRay.Origin;
                    double dot1 = viewRay.Direction.Dot(spherePoint);

                    double diffLength2 = (viewRay.Origin + dot1*viewRay.Direction - sphere.Center).SquaredLength;
                    double boundingRadius2 = sphere.Radius*sphere.Radius;
                    // A negative difference means the ray passes through the sphere. For example,
                    // centre 3 from the ray and radius 4 gives 9 - 16 = -7, a crossing; radius 2
                    // gives 9 - 4 = 5, a miss with gap 5.
                    if (diffLength2 - boundingRadius2 < hitDistanceSecondMatrial)
                    {
                        // A sphere lying wholly outside any clipping plane is skipped; one that
                        // only partly reaches in is still tested.
                        if (planes == null || AreaPickBoundingSphere(sphere, planes, false))
                        {
                            // Crossed spheres are all kept; among missed spheres only the one with
                            // the smallest gap is kept, since the gap only ever decreases in the
                            // else branch.
                            if (boundingRadius2 > diffLength2)
                            {
                                boundingCandidates.Add(multiMaterialMarkupEntity);
                            }
                            else
                            {
                                hitDistanceSecondMatrial = diffLength2 - boundingRadius2;
                                multiMaterialBoundingCandidate = multiMaterialMarkupEntity;
                            }
                        }
                    }
                }
            }

            // The nearest missed sphere is still tested, so a segment can be hit from just outside
            // its sphere.
            if (multiMaterialBoundingCandidate != null)
            {
                boundingCandidates.Add(multiMaterialBoundingCandidate);
            }

            foreach (MarkupEntityMultiMaterial multiMaterialMarkupEntity in boundingCandidates)
            {
                foreach (int id in multiMaterialMarkupEntity.Segments3IdCollection)
                {
                    foreach (
                        Segment3 segment in
                            multiMaterialMarkupEntity.GetSegments3(id))
                    {
                        // Closest point on the segment to the ray; it must pass the clipping
                        // planes and is then compared by its projected distance to the cursor.
                        Vector3 pointRay = DistanceSegment3.ClosestPointTo(segment, viewRay);
                        if (planes == null || AreaPick3DPoint(pointRay, planes))
                        {
                            double distance = (viewProjection.WorldToView(pointRay) - viewPosition).Length;
                            if (distance < hitDistanceFirstMaterial)
                            {
                                hitDistanceFirstMaterial = distance;
                                hitTestContext = new MarkupEntityHitTestContext(multiMaterialMarkupEntity,
                                    MarkupEntityPrimitiveType.Segment3, new PositionVector(pointRay));
                            }
                        }
                    }
                }
            }

            // Screen distance of the best hit, or 1e+100 when none was found.
            distanceToHit = hitDistanceFirstMaterial;
            return hitTestContext;
        }

        /// <summary>
        /// Tests position points, 2D screen segments and text labels of every entity against the
        /// view ray. Segment and label hits are ranked at once by screen distance to viewPosition.
        /// Positions are first narrowed to the one nearest the ray in world terms and only compared
        /// on screen after the loop, so a label or segment nearer on screen wins over it.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntityOrthogonal(
            ViewProjection viewProjection, Vector2 viewPosition, IEnumerable<DynamicClippingPlane> planes, out double distanceToHit)
        {
            double hitDistanceFirstMaterial = 1e+100;
            double hitDistanceSecondMatrial = 1e+100;
            MarkupEntityHitTestContext hitTestContext = null;

            // View size in pixels; 2D coordinates are divided by it to become fractions of the
            // delta vectors.
            Vector2 viewExtent = viewProjection.ViewSize;

            Ray3 viewRay = viewProjection.PointAsRay(viewPosition);

            Vector3 deltaX, deltaY;
            // Computed once, at the origin, and used for every anchor; the perspective variant
            // computes them per anchor instead.
            viewProjection.CalculateMarkupDeltaVectors(PositionVector.Zero, out deltaX, out deltaY);

            MarkupEntity multiMaterialBoundingCandidate = null;
            foreach (MarkupEntity markupEntity in markupEntities)
            {
                if (markupEntity.Position.HasValue)
                {
                    PositionVector point = markupEntity.Position.Value;

                    Vector3 spherePoint = (Vector3) point - viewRay.Origin;
                    double dot1 = viewRay.Direction.Dot(spherePoint);

                    // Squared perpendicular distance from the position to the ray line, as in the
                    // sphere test but with no radius.
                    double diffLength2 = (viewRay.Origin + dot1*viewRay.Direction - (Vector3) point).SquaredLength;
                    // Keeps only the position nearest the ray that lies inside the planes; it is
                    // compared on screen after the loop.
                    if (diffLength2 < hitDistanceSecondMatrial)
                    {
                        if (planes == null || AreaPick3DPoint((Vector3) point, planes))
                        {
                            multiMaterialBoundingCandidate = markupEntity;
                            hitDistanceSecondMatrial = diffLength2;
                        }
                    }
                }

                if (markupEntity is MarkupEntityMultiMaterial)
                {
                    MarkupEntityMultiMaterial multiMarkup = markupEntity as MarkupEntityMultiMaterial;

                    foreach (int id in multiMarkup.Segments2IdCollection)
                    {
                        PositionVector position;
                        foreach (
                            Segment2 segment in
                                multiMarkup.GetSegments2(id, out position))
                        {
                            // Pixel coordinates become fractions of the view size. For example, in
                            // an 800 by 600 view the endpoint (400, 300) becomes 0.5 and 0.5,
                            // placing it at position + 0.5 * deltaX + 0.5 * deltaY.
                            double relativeX1 = segment.NegativeEnd.X/viewExtent.X,
                                   relativeY1 = segment.NegativeEnd.Y/viewExtent.Y,
                                   relativeX2 = segment.PositiveEnd.X/viewExtent.X,
                                   relativeY2 = segment.PositiveEnd.Y/viewExtent.Y;

                            Vector3 pointRay = DistanceSegment3.ClosestPointTo(
                                new Segment3((Vector3) position + deltaX*relativeX1 + deltaY*relativeY1,
                                             (Vector3) position + deltaX*relativeX2 + deltaY*relativeY2), viewRay);
                            // AreaPick3DPoint accepts every point when planes is null.
                            if (AreaPick3DPoint(pointRay, planes))
                            {
                                double distance = (viewProjection.WorldToView(pointRay) - viewPosition).Length;
                                if (distance < hitDistanceFirstMaterial)
                                {
                                    hitDistanceFirstMaterial = distance;
                                    hitTestContext = new MarkupEntityHitTestContext(markupEntity,
                                        MarkupEntityPrimitiveType.Segment2, new PositionVector(pointRay));
                                }
                            }
                        }
                    }

                    foreach (int id in multiMarkup.MarkupTextsIdCollection)
                    {
                        PositionVector position;
                        Vector2 offset;
                        string text;

                        // Text sizes are cached per state because each state can use its own font,
                        // so the size for the entity's current state is used.
                        MarkupEntityState markupEntityState = GetMarkupEntityState(markupEntity);
                        // The size entry for this text id must exist: texts are measured only at
                        // attach time, and the id index throws for an id measured then under no
                        // entry. A missing entry for the current state just skips the label.
                        if (multiMarkup.GetMarkupText(id, out position, out offset, out text) &&
                            textScreenSizesByMarkup[markupEntity][id].ContainsKey(markupEntityState))
                        {
                            double textWidth = textScreenSizesByMarkup[markupEntity][id][markupEntityState].Item1;
                            double textHeight = textScreenSizesByMarkup[markupEntity][id][markupEntityState].Item2;

                            double relativeX = offset.X/viewExtent.X,
                                   relativeY = offset.Y/viewExtent.Y;

                            // Half the text size as fractions of the view, so vectorWidth and
                            // vectorHeight are half extents in world units.
                            double relScreenSizeX = textWidth/2.0/viewExtent.X, // half width
                                   relScreenSizeY = textHeight/2.0/viewExtent.Y; // half height

                            Vector3 vectorWidth = deltaX*relScreenSizeX;
                            Vector3 vectorHeight = deltaY*relScreenSizeY;

                            // The text's offset marks one corner of its box; adding both half
                            // extents moves to the box centre, which is where the rectangle below
                            // is anchored.
                            Vector3 point = (Vector3)position
                                            + deltaX*relativeX
                                            + deltaY*relativeY
                                            + vectorWidth + vectorHeight;

                            UnitVector3 directionWidth, directionHeight;
                            // A zero width or height gives no direction, and the label is skipped.
                            if (vectorWidth.TryGetNormalized(out directionWidth) &&
                                vectorHeight.TryGetNormalized(out directionHeight))
                            {
                                // Rectangle from its centre, two axis directions and two half
                                // lengths; its closest point to the ray is ranked like the segment
                                // points.
                                Vector3 pointRay = DistanceRectangle3.ClosestPointTo(
                                    new Rectangle3(point, directionWidth, directionHeight, vectorWidth.Length, vectorHeight.Length), viewRay);
                                if (AreaPick3DPoint(pointRay, planes))
                                {
                                    double distance = (viewProjection.WorldToView(pointRay) - viewPosition).Length;
                                    if (distance < hitDistanceFirstMaterial)
                                    {
                                        hitDistanceFirstMaterial = distance;
                                        hitTestContext = new MarkupEntityHitTestContext(markupEntity,
                                            MarkupEntityPrimitiveType.Label, new PositionVector(pointRay));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The position nearest the ray becomes the result only when it is also nearer on
            // screen than every segment and label hit found above.
            if (multiMaterialBoundingCandidate != null)
            {
                if (multiMaterialBoundingCandidate.Position.HasValue)
                {
                    PositionVector point = multiMaterialBoundingCandidate.Position.Value;

                    double distance = (viewProjection.WorldToView((Vector3) point) - viewPosition).Length;
                    if (distance < hitDistanceFirstMaterial)
                    {
                        hitDistanceFirstMaterial = distance;
                        hitTestContext = new MarkupEntityHitTestContext(multiMaterialBoundingCandidate,
                            MarkupEntityPrimitiveType.Position, new PositionVector((Vector3) point));
                    }
                }
            }

            distanceToHit = hitDistanceFirstMaterial;
            return hitTestContext;
        }

        /// <summary>
        /// Same steps as HitTestMarkupEntitySegment3Orthogonal: bounding spheres crossed by the
        /// view ray, plus the nearest missed one, narrow the entities, then the 3D segment point
        /// nearest the cursor on screen wins. Returns null and 1e+100 when nothing is hit.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntitySegment3Perspective(
            ViewProjection viewProjection, Vector2 viewPosition, IEnumerable<DynamicClippingPlane> planes,
            out double distanceToHit)
        {
            double hitDistanceFirstMaterial = 1e+100;
            double hitDistanceSecondMatrial = 1e+100;
            MarkupEntityHitTestContext hitTestContext = null;

            Ray3 viewRay = viewProjection.PointAsRay(viewPosition);
            List<MarkupEntityMultiMaterial> boundingCandidates = new List<MarkupEntityMultiMaterial>();
            MarkupEntityMultiMaterial multiMaterialBoundingCandidate = null;
            foreach (
                KeyValuePair<MarkupEntity, BoundingSphere> boundingSphere in
                    boundingSpheresByMarkup)
            {
                MarkupEntityMultiMaterial multiMaterialMarkupEntity = boundingSphere.Key as MarkupEntityMultiMaterial;
                if (multiMaterialMarkupEntity != null)
                {
                    BoundingSphere sphere = boundingSphere.Value;

                    Vector3 spherePoint = sphere.Center - viewRay.Origin;
                    double dot1 = viewRay.Direction.Dot(spherePoint);

                    double diffLength2 = (viewRay.Origin + dot1*viewRay.Direction - sphere.Center).SquaredLength;
                    double boundingRadius2 = sphere.Radius*sphere.Radius;
                    // Negative values mean the ray crosses the sphere; those spheres always pass,
                    // since the threshold never drops below zero.
                    if (diffLength2 - boundingRadius2 < hitDistanceSecondMatrial)
                    {
                        if (planes == null || AreaPickBoundingSphere(sphere, planes, false))
                        {
                            // Crossed spheres all become candidates; a missed sphere replaces the
                            // previous nearest missed one.
                            if (boundingRadius2 > diffLength2)
                            {
                                boundingCandidates.Add(multiMaterialMarkupEntity);
                            }
                            else
                            {
                                hitDistanceSecondMatrial = diffLength2 - boundingRadius2;
                                multiMaterialBoundingCandidate = multiMaterialMarkupEntity;
                            }
                        }
                    }
                }
            }

            if (multiMaterialBoundingCandidate != null)
            {
                boundingCandidates.Add(multiMaterialBoundingCandidate);
            }

            foreach (MarkupEntityMultiMaterial multiMaterialMarkupEntity in boundingCandidates)
            {
                foreach (int id in multiMaterialMarkupEntity.Segments3IdCollection)
                {
                    foreach (
                        Segment3 segment in
                            multiMaterialMarkupEntity.GetSegments3(id))
                    {
                        // Closest segment point to the ray, tested against the planes and then
                        // ranked by screen distance.
                        Vector3 pointRay = DistanceSegment3.ClosestPointTo(segment, viewRay);
                        if (planes == null || AreaPick3DPoint(pointRay, planes))
                        {
                            double distance = (viewProjection.WorldToView(pointRay) - viewPosition).Length;
                            if (distance < hitDistanceFirstMaterial)
                            {
                                hitDistanceFirstMaterial = distance;
                                hitTestContext = new MarkupEntityHitTestContext(multiMaterialMarkupEntity,
                                    MarkupEntityPrimitiveType.Segment3, new PositionVector(pointRay));
                            }
                        }
                    }
                }
            }

            distanceToHit = hitDistanceFirstMaterial;
            return hitTestContext;
        }

        /// <summary>
        /// Tests position points, 2D screen segments and text labels of every entity and returns
        /// the one nearest the cursor on screen. Unlike the orthogonal variant, a position competes
        /// immediately, and the delta vectors are computed at each anchor, since in perspective the
        /// world size of a pixel depends on its depth. Returns null and 1e+100 when nothing is hit.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntityPerspective(
            ViewProjection viewProjection, Vector2 viewPosition, IEnumerable<DynamicClippingPlane> planes, out double distanceToHit)
        {
            double hitDistance = 1e+100;
            // Squared ray distance of the best position so far; it changes only when a position
            // wins, so later positions must beat it on both measures.
            double hitDistanceSegment = 1e+100;
            MarkupEntityHitTestContext hitTestContext = null;

            Vector2 viewExtent = viewProjection.ViewSize;

            Ray3 viewRay = viewProjection.PointAsRay(viewPosition);
            foreach (MarkupEntity markupEntity in markupEntities)
            {
                if (markupEntity.Position.HasValue)
                {
                    PositionVector point = markupEntity.Position.Value;

                    Vector3 spherePoint = (Vector3) point - viewRay.Origin;
                    double dot1 = viewRay.Direction.Dot(spherePoint);

                    double diffLength2 = (viewRay.Origin + dot1*viewRay.Direction - (Vector3) point).SquaredLength;
                    // A position must be nearer the ray line than the best position so far and
                    // then nearer on screen than every hit so far.
                    if (diffLength2 < hitDistanceSegment)
                    {
                        if (planes == null || AreaPick3DPoint((Vector3) point, planes))
                        {
                            double distance = (viewProjection.WorldToView((Vector3) point) - viewPosition).Length;
                            if (distance < hitDistance)
                            {
                                hitDistance = distance;
                                hitDistanceSegment = diffLength2;

                                hitTestContext = new MarkupEntityHitTestContext(markupEntity, MarkupEntityPrimitiveType.Position, new PositionVector((Vector3)point));
                            }
                        }
                    }
                }

                if (markupEntity is MarkupEntityMultiMaterial)
                {
                    MarkupEntityMultiMaterial multiMarkup = markupEntity as MarkupEntityMultiMaterial;

                    foreach (int id in multiMarkup.Segments2IdCollection)
                    {
                        PositionVector position;
                        IEnumerable<Segment2> segments = multiMarkup.GetSegments2(id, out position);

                        Vector3 deltaX, deltaY;
                        // When no delta vectors can be computed for this anchor, the whole segment
                        // group is skipped.
                        if (viewProjection.CalculateMarkupDeltaVectors(new PositionVector((Vector3) position), out deltaX, out deltaY))
                        {
	                        foreach (Segment2 segment in segments)
	                        {
		                        // Pixel endpoints become fractions of the view size and scale the
		                        // delta vectors computed for this anchor.
		                        double relativeX1 = segment.NegativeEnd.X/viewExtent.X,
		                               relativeY1 = segment.NegativeEnd.Y/viewExtent.Y,
		                               relativeX2 = segment.PositiveEnd.X/viewExtent.X,
		                               relativeY2 = segment.PositiveEnd.Y/viewExtent.Y;

		                        Vector3 pointRay = DistanceSegment3.ClosestPointTo(
			                        new Segment3((Vector3) position + deltaX*relativeX1 + deltaY*relativeY1,
			                                     (Vector3) position + deltaX*relativeX2 + deltaY*relativeY2), viewRay);
		                        // Segment points outside the clipping planes never become hits; a
		                        // null plane list accepts all.
		                        if (AreaPick3DPoint(pointRay, planes))
		                        {
			                        double distance = (viewProjection.WorldToView(pointRay) - viewPosition).Length;
			                        if (distance < hitDistance)
			                        {
				                        hitDistance = distance;
				                        hitTestContext = new MarkupEntityHitTestContext(markupEntity,
					                        MarkupEntityPrimitiveType.Segment2, new PositionVector(pointRay));
			                        }
		                        }
	                        }
                        }
                    }

                    foreach (int id in multiMarkup.MarkupTextsIdCollection)
                    {
                        PositionVector position;
                        Vector2 offset;
                        string text;

                        // Sizes are looked up for the entity's current state, since each state may
                        // use a different font.
                        MarkupEntityState markupEntityState = GetMarkupEntityState(markupEntity);
                        if (multiMarkup.GetMarkupText(id, out position, out offset, out text) &&
                            textScreenSizesByMarkup[markupEntity][id].ContainsKey(markupEntityState))
                        {
                            double textWidth = textScreenSizesByMarkup[markupEntity][id][markupEntityState].Item1;
                            double textHeight = textScreenSizesByMarkup[markupEntity][id][markupEntityState].Item2;

                            Vector3 deltaX, deltaY;
                            // Delta vectors at the text's own anchor; when they cannot be computed
                            // the label is skipped.
                            if (viewProjection.CalculateMarkupDeltaVectors(new PositionVector((Vector3) position), out deltaX, out deltaY))
                            {
	                            double relativeX = offset.X/viewExtent.X,
		                               relativeY = offset.Y/viewExtent.Y;

	                            double relScreenSizeX = textWidth/2.0/viewExtent.X, // half width
		                               relScreenSizeY = textHeight/2.0/viewExtent.Y; // half height

	                            Vector3 vectorWidth = deltaX*relScreenSizeX;
	                            Vector3 vectorHeight = deltaY*relScreenSizeY;

	                            // Centre of the text box: anchor, plus offset, plus half width and
	                            // half height.
	                            Vector3 point = (Vector3) position + deltaX*relativeX + deltaY*relativeY + vectorWidth + vectorHeight;

	                            UnitVector3 directionWidth, directionHeight;
	                            // A zero half extent gives no direction, and the label is skipped.
	                            if (vectorWidth.TryGetNormalized(out directionWidth) &&
		                            vectorHeight.TryGetNormalized(out directionHeight))
	                            {
		                            Vector3 pointRay = DistanceRectangle3.ClosestPointTo(
			                            new Rectangle3(point, directionWidth, directionHeight, vectorWidth.Length,
			                                           vectorHeight.Length), viewRay);
		                            if (AreaPick3DPoint(pointRay, planes))
		                            {
			                            double distance = (viewProjection.WorldToView(pointRay) - viewPosition).Length;
			                            if (distance < hitDistance)
			                            {
				                            hitDistance = distance;
				                            hitTestContext = new MarkupEntityHitTestContext(markupEntity,
					                            MarkupEntityPrimitiveType.Label, new PositionVector(pointRay));
			                            }
		                            }
	                            }
                            }
                        }
                    }
                }
            }

            distanceToHit = hitDistance;
            return hitTestContext;
        }

        /// <summary>
        /// Only multi-material entities can be picked; any other entity is never returned, even if
        /// it has a position. Each candidate is tested by AreaPickMarkupEntityMultiMaterial, and
        /// the result is a new list in set enumeration order.
        /// </summary>
        public IEnumerable<MarkupEntity> MarkupEntityPick(ViewProjection viewProjection, bool totallyInside,
                                     IEnumerable<DynamicClippingPlane> insidePlanes, IEnumerable<DynamicClippingPlane> ignorePlanes)
        {
            List<MarkupEntity> markups = new List<MarkupEntity>();

            foreach (MarkupEntity markupEntity in markupEntities)
            {
                if (markupEntity is MarkupEntityMultiMaterial)
                {
                    if (AreaPickMarkupEntityMultiMaterial(viewProjection, totallyInside, insidePlanes, ignorePlanes,
                        markupEntity as MarkupEntityMultiMaterial))
                    {
                        markups.Add(markupEntity);
                    }
                }
            }

            return markups;
        }

        /// <summary>
        /// Releases the redlines object; no finalizer is declared here, so suppressing finalization
        /// has no further effect on this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the managed redlines object is released, and only when called with true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                markupEntityRedlines.Dispose();
            }
        }

        /// <summary>
        /// Places a pixel offset in the world at the anchor, as fractions of the view size times
        /// the delta vectors, and tests that single point against the planes.
        /// </summary>
        private static bool AreaPick25DPoint(Vector3 deltaX, Vector3 deltaY,
                                             Vector2 viewSize, PositionVector position, Vector2 offset, IEnumerable<DynamicClippingPlane> planes)
        {
            double relativeX = offset.X/viewSize.X,
                   relativeY = offset.Y/viewSize.Y;

            Vector3 point = (Vector3) position + deltaX*relativeX + deltaY*relativeY;
            return AreaPick3DPoint(point, planes);
        }

        /// <summary>
        /// Lifts each 2D segment into the world at the anchor by the same scaling used in the hit
        /// tests, then applies the 3D segment test with the same flags and plane sets.
        /// </summary>
        private static bool AreaPick25DSegments(Vector3 deltaX, Vector3 deltaY,
                                                Vector2 viewSize, PositionVector position, IEnumerable<Segment2> segments, bool totallyInside,
                                                IEnumerable<DynamicClippingPlane> insidePlanes, IEnumerable<DynamicClippingPlane> ignorePlanes)
        {
            List<Segment3> segments3 = new List<Segment3>();
            foreach (Segment2 segment2 in segments)
            {
                double relativeX1 = segment2.NegativeEnd.X/viewSize.X,
                       relativeY1 = segment2.NegativeEnd.Y/viewSize.Y,
                       relativeX2 = segment2.PositiveEnd.X/viewSize.X,
                       relativeY2 = segment2.PositiveEnd.Y/viewSize.Y;

                Segment3 segment3 = new Segment3((Vector3) position + deltaX*relativeX1 + deltaY*relativeY1,
                                                 (Vector3) position + deltaX*relativeX2 + deltaY*relativeY2);
                segments3.Add(segment3);
            }

            return AreaPick3DSegments(segments3, totallyInside, insidePlanes, ignorePlanes);
        }

        /// <summary>
        /// Adds to the two counters for the entity's 3D segments as one part. Ignore planes decide
        /// whether the part counts at all; inside planes decide whether it is hit. A sphere wholly
        /// inside the inside planes counts as hit without looking at segments; a sphere partly
        /// inside has its segments tested; a sphere wholly outside counts as a visible miss, which
        /// later blocks a totally-inside pick.
        /// </summary>
        private static void AreaPickSegmentsBoundingSphere(BoundingSphere boundingSphere, MarkupEntityMultiMaterial markup, bool totallyInside,
            IEnumerable<DynamicClippingPlane> insidePlanes, IEnumerable<DynamicClippingPlane> ignorePlanes, ref int countObjects, ref int countObjectsHit)
        {
            // A sphere wholly outside an ignore plane is not counted at all.
            if (ignorePlanes == null || AreaPickBoundingSphere(boundingSphere, ignorePlanes, false))
            {
                // Wholly inside every inside plane, so every segment is too; no segment test is
                // needed.
                if (AreaPickBoundingSphere(boundingSphere, insidePlanes, true))
                {
                    ++countObjects;
                    ++countObjectsHit;
                }
                else if (AreaPickBoundingSphere(boundingSphere, insidePlanes, false))
                {
                    List<Segment3> segments = new List<Segment3>();
                    foreach (int id in markup.Segments3IdCollection)
                    {
                        segments.AddRange(markup.GetSegments3(id));
                    }

                    // Counted only when some segment survives the ignore planes; hit only when the
                    // segments pass the inside test with the caller's mode.
                    if (ignorePlanes == null || AreaPick3DSegments(segments, false, ignorePlanes, null))
                    {
                        ++countObjects;
                        if (AreaPick3DSegments(segments, totallyInside, insidePlanes, ignorePlanes))
                        {
                            ++countObjectsHit;
                        }
                    }
                }
                else if (ignorePlanes != null && !AreaPickBoundingSphere(boundingSphere, ignorePlanes, true))
                {
                    List<Segment3> segments = new List<Segment3>();
                    foreach (int id in markup.Segments3IdCollection)
                    {
                        segments.AddRange(markup.GetSegments3(id));
                    }

                    if (AreaPick3DSegments(segments, false, ignorePlanes, null))
                    {
                        ++countObjects;
                    }
                }
                else
                {
                    // Outside the inside planes and either wholly inside the ignore planes or with
                    // no ignore planes: a visible part that is not hit.
                    ++countObjects;
                }
            }
        }

        /// <summary>
        /// A point is inside when its signed distance along each plane's normal is zero or negative
        /// for every plane. A null or empty plane list accepts every point. For example, a plane
        /// with normal (0,0,1) through z = 5 rejects a point at z = 7 (distance 2) and accepts one
        /// at z = 5.
        /// </summary>
        private static bool AreaPick3DPoint(Vector3 point, IEnumerable<DynamicClippingPlane> planes)
        {
            if (planes == null)
            {
                return true;
            }

			foreach (DynamicClippingPlane plane in planes)
			{
				Plane3 clippingPlane = new Plane3(plane.Direction, plane.Position);

				double dot0 = point.Dot(clippingPlane.Normal);
				double dist0 = dot0 - clippingPlane.Constant;
				
				if (dist0 > 0)
				{
					return false;
				}
			}

            return true;
        }

        /// <summary>
        /// With totallyInside, the whole sphere must be on the inner side of every plane: distance
        /// plus radius at most zero. Otherwise the sphere is rejected only when it lies wholly
        /// outside some plane: distance minus radius above zero. For example, distance 1 and radius
        /// 2 passes the partial test but fails the total one. The plane list must not be null.
        /// </summary>
        private static bool AreaPickBoundingSphere(BoundingSphere boundingSphere, IEnumerable<DynamicClippingPlane> insidePlanes, bool totallyInside)
        {
            if (totallyInside)
            {
                foreach (DynamicClippingPlane plane in insidePlanes)
                {
                    Plane3 clippingPlane = new Plane3(plane.Direction, plane.Position);

                    double dot0 = boundingSphere.Center.Dot(clippingPlane.Normal);
                    double dist0 = dot0 - clippingPlane.Constant;

                    if (dist0 + boundingSphere.Radius > 0)
                    {
                        return false;
                    }
                }

                return true;
            }

            foreach (DynamicClippingPlane plane in insidePlanes)
            {
                Plane3 clippingPlane = new Plane3(plane.Direction, plane.Position);

                double dot0 = boundingSphere.Center.Dot(clippingPlane.Normal);
                double dist0 = dot0 - clippingPlane.Constant;

                if (dist0 - boundingSphere.Radius > 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With totallyInside, every segment that survives clipping by the ignore planes must have
        /// both ends inside the inside planes, and at least one segment must survive; no segments,
        /// or none surviving, gives false. Otherwise, true as soon as a surviving segment has an
        /// end inside, or clipping it by the inside planes succeeds and shortens it, which means it
        /// crosses the region.
        /// </summary>
        private static bool AreaPick3DSegments(
            IEnumerable<Segment3> segments, bool totallyInside, IEnumerable<DynamicClippingPlane> insidePlanes, IEnumerable<DynamicClippingPlane> ignorePlanes)
        {
            if (totallyInside)
            {
                // Starts true and is cleared once any segment survives, so an empty or fully
                // ignored set returns false.
                bool atLeastOneClippedSegment = true;

                foreach (Segment3 segment in segments)
                {
                    Segment3 clippedSegment = segment;
                    if (ignorePlanes == null || ClipSegment(ref clippedSegment, ignorePlanes))
                    {
                        atLeastOneClippedSegment = false;
                        if (!AreaPick3DPoint(clippedSegment.NegativeEnd, insidePlanes) ||
                            !AreaPick3DPoint(clippedSegment.PositiveEnd, insidePlanes))
                        {
                            return false;
                        }
                    }
                }

                return !atLeastOneClippedSegment;
            }

            foreach (Segment3 segment in segments)
            {
                Segment3 clippedSegment = segment;
                if (ignorePlanes == null || ClipSegment(ref clippedSegment, ignorePlanes))
                {
                    if (AreaPick3DPoint(clippedSegment.NegativeEnd, insidePlanes) ||
                        AreaPick3DPoint(clippedSegment.PositiveEnd, insidePlanes))
                    {
                        return true;
                    }
                    else
                    {
                        // Clipping a copy shows whether part of the segment lies within the inside
                        // planes even though neither end does.
                        Segment3 unclippedSegment = clippedSegment;
                        if (ClipSegment(ref unclippedSegment, insidePlanes) &&
                            unclippedSegment.Extent != clippedSegment.Extent)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Clips the segment plane by plane, keeping the part with zero or negative signed
        /// distance. Returns false as soon as both ends lie outside one plane; the segment may then
        /// already be partly clipped. For example, keeping z at most 0, the segment from (0,0,-1)
        /// to (0,0,3) has distances -1 and 3, and its positive end is replaced by (0,0,0).
        /// </summary>
        private static bool ClipSegment(ref Segment3 segment, IEnumerable<DynamicClippingPlane> planes)
        {
	        foreach (DynamicClippingPlane plane in planes)
	        {
		        Plane3 clippingPlane = new Plane3(plane.Direction, plane.Position);

		        double dot0 = segment.NegativeEnd.Dot(clippingPlane.Normal);
		        double dot1 = segment.PositiveEnd.Dot(clippingPlane.Normal);
		        double dist0 = dot0 - clippingPlane.Constant;
		        double dist1 = dot1 - clippingPlane.Constant;

		        // Wholly outside this plane, so nothing of the segment remains.
		        if (dist0 > 0 && dist1 > 0)
		        {
			        return false;
		        }

		        Vector3? intersection = IntersectionSegment3.IntersectionWith(segment, clippingPlane);

		        if (intersection.HasValue)
		        {
			        // Only the end with positive distance is moved to the crossing point; an end
			        // exactly on the plane is kept.
			        if (dist0 > 0 && dist1 < 0)
			        {
				        segment = new Segment3(intersection.Value, segment.PositiveEnd);
			        } 
			        else if (dist1 > 0 && dist0 < 0)
			        {
				        segment = new Segment3(segment.NegativeEnd, intersection.Value);
			        }
		        }
	        }

            return true;
        }

        /// <summary>
        /// Centre is the mean of all 3D segment endpoints, with shared endpoints counted again;
        /// radius is the largest distance from the centre to any endpoint, so the sphere holds
        /// every endpoint and therefore every segment. Returns null when there are no 3D segments.
        /// For example, a single segment from (0,0,0) to (4,0,0) gives centre (2,0,0) and radius 2.
        /// </summary>
        private static BoundingSphere CalculateMarkupBoundingSphere(MarkupEntity markupEntity)
        {
            BoundingSphere boundingSphere = null;

            Vector3 averageEnd = Vector3.Zero;
            int count = 0;

            List<Segment3> segments = new List<Segment3>();
            if (markupEntity is MarkupEntityMultiMaterial)
            {
                MarkupEntityMultiMaterial multiMarkup = markupEntity as MarkupEntityMultiMaterial;

                foreach (int id in multiMarkup.Segments3IdCollection)
                {
                    segments.AddRange(multiMarkup.GetSegments3(id));
                }
            }

            foreach (Segment3 segment in segments)
            {
                averageEnd += segment.NegativeEnd;
                averageEnd += segment.PositiveEnd;
                count += 2;
            }

            if (count > 0)
            {
                averageEnd /= count;

                // Holds the largest squared distance; the square root is taken once at the end.
                double sphereRequiredRadius = 0;
                foreach (Segment3 segment in segments)
                {
                    double currentRadius = (segment.NegativeEnd - averageEnd).SquaredLength;
                    if (sphereRequiredRadius < currentRadius)
                    {
                        sphereRequiredRadius = currentRadius;
                    }
                    currentRadius = (segment.PositiveEnd - averageEnd).SquaredLength;
                    if (sphereRequiredRadius < currentRadius)
                    {
                        sphereRequiredRadius = currentRadius;
                    }
                }

                boundingSphere = new BoundingSphere(averageEnd, Math.Sqrt(sphereRequiredRadius));
            }

            return boundingSphere;
        }

        /// <summary>
        /// Measures the text with WPF FormattedText in the given font, using the current culture
        /// and left-to-right flow. The size is scaled by the screen DPI read through reflection
        /// over 72; for example, size 12 at 96 DPI is passed as 16. Always returns true.
        /// </summary>
        private static bool CalculateTextScreenSize(string text, int fontPixelSize, string fontName,
                                                    out double width, out double height)
        {
            int dpi = (int) typeof (SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null, null);

            System.Windows.Media.Typeface typeface = new System.Windows.Media.Typeface(fontName);
            System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(
                text, CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface,
                (double) fontPixelSize*dpi/72.0, System.Windows.Media.Brushes.Black);
            width = formattedText.Width;
            height = formattedText.Height;

            return true;
        }

        /// <summary>
        /// Replaces any earlier sizes for this text id and measures the text once per state with
        /// that state's font. Needs fonts for all three states in markupFontsByState, otherwise the
        /// indexer throws KeyNotFoundException.
        /// </summary>
        private void StoreTextScreenSize(MarkupEntity markupEntity, int textId, string text)
        {
            // The per-markup table is created on the first text and shared by the entity's later
            // texts.
            if (!textScreenSizesByMarkup.ContainsKey(markupEntity))
            {
                textScreenSizesByMarkup[markupEntity] = new Dictionary<int, Dictionary<MarkupEntityState, Tuple<double, double>>>();
            }

            textScreenSizesByMarkup[markupEntity][textId] = new Dictionary<MarkupEntityState, Tuple<double, double>>();

            double textWidth, textHeight;

            if (CalculateTextScreenSize(text, markupFontsByState[MarkupEntityState.Normal].FontPixelSize,
                                        markupFontsByState[MarkupEntityState.Normal].FontName, out textWidth, out textHeight))
            {
                textScreenSizesByMarkup[markupEntity][textId][MarkupEntityState.Normal] =
                    new Tuple<double, double>(textWidth, textHeight);            
            }

            if (CalculateTextScreenSize(text, markupFontsByState[MarkupEntityState.Highlighted].FontPixelSize,
                                        markupFontsByState[MarkupEntityState.Highlighted].FontName, out textWidth, out textHeight))
            {
                textScreenSizesByMarkup[markupEntity][textId][MarkupEntityState.Highlighted] =
                    new Tuple<double, double>(textWidth, textHeight);                
            }

            if (CalculateTextScreenSize(text, markupFontsByState[MarkupEntityState.Selected].FontPixelSize,
                                        markupFontsByState[MarkupEntityState.Selected].FontName, out textWidth, out textHeight))
            {
                textScreenSizesByMarkup[markupEntity][textId][MarkupEntityState.Selected] =
                    new Tuple<double, double>(textWidth, textHeight);
            }
        }

        /// <summary>
        /// Counts each part of the markup (position, 3D segments as one part, each 2D segment
        /// group, each text box) that is not excluded by the ignore planes, and how many of those
        /// are hit by the inside planes. Without totallyInside the first hit returns true; with it,
        /// at least one part must be counted and every counted part hit. For example, position
        /// inside plus one 2D group straddling the boundary gives 2 counted and 1 hit, so false.
        /// </summary>
        private bool AreaPickMarkupEntityMultiMaterial(ViewProjection viewProjection, bool totallyInside, IEnumerable<DynamicClippingPlane> insidePlanes, 
            IEnumerable<DynamicClippingPlane> ignorePlanes, MarkupEntityMultiMaterial markup)
        {
            int countObjects = 0;
            int countObjectsHit = 0;

            // Position is a nullable value, so this is a HasValue test; the position counts when
            // it survives the ignore planes.
            if (markup.Position != null)
            {
                if (ignorePlanes == null || AreaPick3DPoint((Vector3) markup.Position.Value, ignorePlanes))
                {
                    ++countObjects;
                    if (AreaPick3DPoint((Vector3) markup.Position.Value, insidePlanes))
                    {
                        ++countObjectsHit;
                        if (!totallyInside)
                        {
                            return true;
                        }
                    }
                }
            }

            // 3D segments are only tested for entities that have a stored sphere, which are
            // exactly those with 3D segments.
            if (boundingSpheresByMarkup.ContainsKey(markup))
            {
                AreaPickSegmentsBoundingSphere(boundingSpheresByMarkup[markup], markup, totallyInside, insidePlanes, ignorePlanes,
                                               ref countObjects, ref countObjectsHit);
                if (!totallyInside)
                {
                    if (countObjectsHit > 0)
                    {
                        return true;
                    }
                }
            }

            foreach (int id in markup.Segments2IdCollection)
            {
                PositionVector position;
                IEnumerable<Segment2> segments = markup.GetSegments2(id, out position);

                Vector3 deltaX, deltaY;
                // A group counts when its delta vectors can be computed and part of it survives
                // the ignore planes; it is hit when it also passes the inside test.
                if (viewProjection.CalculateMarkupDeltaVectors(position, out deltaX, out deltaY) &&
                    AreaPick25DSegments(deltaX, deltaY, viewProjection.ViewSize, position, segments,
                                        false, ignorePlanes, null))
                {
                    ++countObjects;
                    if (AreaPick25DSegments(deltaX, deltaY, viewProjection.ViewSize, position, segments,
                                            totallyInside, insidePlanes, ignorePlanes))
                    {
                        ++countObjectsHit;
                        if (!totallyInside)
                        {
                            return true;
                        }
                    }
                }
            }

            foreach (int id in markup.MarkupTextsIdCollection)
            {
                PositionVector position;
                Vector2 offset;
                string text;

                // Text boxes use the size measured for the entity's current state, so a state
                // change can change whether the text is picked.
                MarkupEntityState markupEntityState = GetMarkupEntityState(markup);
                if (markup.GetMarkupText(id, out position, out offset, out text) &&
                    textScreenSizesByMarkup[markup][id].ContainsKey(markupEntityState))
                {
                    double textWidth = textScreenSizesByMarkup[markup][id][markupEntityState].Item1;
                    double textHeight = textScreenSizesByMarkup[markup][id][markupEntityState].Item2;

                    List<Segment2> segments = new List<Segment2>();

                    // Box corners in pixels with one corner at the offset, stretching by the text
                    // width and height; its four edges are tested like a 2D segment group.
                    Vector2 point1 = offset,
                            point2 = offset + new Vector2(0, textHeight),
                            point3 = offset + new Vector2(textWidth, textHeight),
                            point4 = offset + new Vector2(textWidth, 0);

                    segments.Add(new Segment2(point1, point2));
                    segments.Add(new Segment2(point2, point3));
                    segments.Add(new Segment2(point3, point4));
                    segments.Add(new Segment2(point4, point1));

                    Vector3 deltaX, deltaY;
                    if (viewProjection.CalculateMarkupDeltaVectors(position, out deltaX, out deltaY) &&
                        AreaPick25DSegments(deltaX, deltaY, viewProjection.ViewSize, position, segments, false, ignorePlanes, null))
                    {
                        ++countObjects;
                        if (AreaPick25DSegments(deltaX, deltaY, viewProjection.ViewSize, position, segments, totallyInside, insidePlanes, ignorePlanes))
                        {
                            ++countObjectsHit;
                            if (!totallyInside)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            // Reached only in totally-inside mode or when nothing was hit: true when there is at
            // least one counted part and every counted part was hit.
            if (countObjectsHit > 0 && countObjects == countObjectsHit)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// World-space sphere around an entity's 3D segment endpoints, built by
        /// CalculateMarkupBoundingSphere and fixed after construction.
        /// </summary>
        private class BoundingSphere
        {
            public BoundingSphere(Vector3 center, double radius)
            {
                Center = center;
                Radius = radius;
            }

            public Vector3 Center { get; private set; }
            public double Radius { get; private set; }
        }

        /// <summary>
        /// Font size and name for one state, read by StoreTextScreenSize when measuring text.
        /// </summary>
        private class MarkupFont
        {
            public MarkupFont(int fontPixelSize, string fontName)
            {
                FontPixelSize = fontPixelSize;
                FontName = fontName;
            }

            public int FontPixelSize { get; private set; }
            public string FontName { get; private set; }
        }
    }
}
