using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    /// <summary>
    /// Entities change state only through SetMarkupEntityState. Text queries read the size measured
    /// for the entity's current state, so the state sets and textScreenSizesByMarkup must agree on
    /// which entities are attached.
    /// </summary>
    internal class MarkupEntities
    {
        /// <summary>
        /// Every attached entity. Membership here is what Contains, AttachMarkupEntity and
        /// DetachMarkupEntity check.
        /// </summary>
        private readonly HashSet<MarkupEntity> markupEntities = new HashSet<MarkupEntity>();
        /// <summary>
        /// Holds a sphere only for entities that have Segment3 geometry, so every lookup goes
        /// through ContainsKey or iteration. The spheres prefilter hit tests and area picks.
        /// </summary>
        private readonly Dictionary<MarkupEntity, BoundingSphere> boundingSpheresByMarkup = new Dictionary<MarkupEntity, BoundingSphere>();
        /// <summary>
        /// Per entity, then per text id, then per state: the (width, height) of that text measured
        /// with the state's font when the entity was attached.
        /// </summary>
        private readonly Dictionary<MarkupEntity, Dictionary<int, Dictionary<MarkupEntityState, Tuple<double, double>>>> textScreenSizesByMarkup = new Dictionary<MarkupEntity, Dictionary<int, Dictionary<MarkupEntityState, Tuple<double, double>>>>();
        /// <summary>
        /// Each attached entity sits in exactly one of the three sets. The constructor creates all
        /// three, so indexing with a fixed state never misses.
        /// </summary>
        private readonly Dictionary<MarkupEntityState, HashSet<MarkupEntity>> markupEntitysByState = new Dictionary<MarkupEntityState, HashSet<MarkupEntity>>();
        /// <summary>
        /// Filled by SetMarkupEntityStateDefaultMaterialText. StoreTextScreenSize reads all three
        /// states' entries.
        /// </summary>
        private readonly Dictionary<MarkupEntityState, MarkupFont> markupFontsByState = new Dictionary<MarkupEntityState, MarkupFont>();
        /// <summary>
        /// Receives every state, material, bitmap, attach and detach call; Dispose disposes it.
        /// </summary>
        private readonly MarkupEntityRedlines markupEntityRedlines;
        /// <summary>
        /// Cached union box of all entities. Null means either not yet computed or nothing attached
        /// has a box.
        /// </summary>
        private AxisAlignedBox3? boundingBox;
        /// <summary>
        /// Creates the three state sets here, but not the per-state fonts; those stay empty until
        /// SetMarkupEntityStateDefaultMaterialText is called for each state.
        /// </summary>
        public MarkupEntities(Tekla.ModelSharingFoundation.Data.Interop.GeometricModel geometricModel)
        {
            this.markupEntityRedlines = new MarkupEntityRedlines(geometricModel);
            this.markupEntitysByState[MarkupEntityState.Normal] = new HashSet<MarkupEntity>();
            this.markupEntitysByState[MarkupEntityState.Highlighted] = new HashSet<MarkupEntity>();
            this.markupEntitysByState[MarkupEntityState.Selected] = new HashSet<MarkupEntity>();
        }
        /// <summary>
        /// Returns the live set, not a copy. Attaching or detaching while a caller enumerates it
        /// makes the HashSet enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerable<MarkupEntity> MarkupEntityCollection
        {
            get
            {
                return this.markupEntities;
            }
        }
        /// <summary>
        /// The three state views follow the same live-set rule, and every attached entity appears
        /// in exactly one of them.
        /// </summary>
        public IEnumerable<MarkupEntity> MarkupEntitysNormal
        {
            get
            {
                return this.markupEntitysByState[MarkupEntityState.Normal];
            }
        }
        public IEnumerable<MarkupEntity> MarkupEntitysHighlighted
        {
            get
            {
                return this.markupEntitysByState[MarkupEntityState.Highlighted];
            }
        }
        public IEnumerable<MarkupEntity> MarkupEntitysSelected
        {
            get
            {
                return this.markupEntitysByState[MarkupEntityState.Selected];
            }
        }
        /// <summary>
        /// Starts from the entity's anchor Position, if any, as a zero-size box, then grows it by
        /// both ends of every Segment3 of a multi-material entity. Segment2 and text geometry do
        /// not contribute, since they are laid out in view units. Returns null when there is
        /// neither a position nor any Segment3. Example: Position (1,2,3) and one segment
        /// (0,0,0)-(4,0,0) give X 0..4, Y 0..2, Z 0..3.
        /// </summary>
        public static AxisAlignedBox3? CalculateMarkupBoundingBox(MarkupEntity markupEntity)
        {
            AxisAlignedBox3? boundingBox = null;
            if (markupEntity.Position != null)
            {
                var p = (Vector3)markupEntity.Position.Value;
                boundingBox = new AxisAlignedBox3(p.X, p.X, p.Y, p.Y, p.Z, p.Z);
            }
            var globalSegments = new List<Segment3>();
            // Only multi-material entities carry Segment3 data; the lists of all segment ids are
            // flattened into one list before merging.
            if (markupEntity is MarkupEntityMultiMaterial)
            {
                MarkupEntityMultiMaterial multiMaterialMarkupEntity = markupEntity as MarkupEntityMultiMaterial;
                foreach (var id in multiMaterialMarkupEntity.Segments3IdCollection)
                {
                    globalSegments.AddRange(multiMaterialMarkupEntity.GetSegments3(id));
                }
            }
            foreach (var segment in globalSegments)
            {
                // Once a box exists, each end point is merged in.
                if (boundingBox.HasValue)
                {
                    boundingBox = boundingBox.Value.MergeWith(segment.NegativeEnd);
                    boundingBox = boundingBox.Value.MergeWith(segment.PositiveEnd);
                }
                else
                {
                    var n = segment.NegativeEnd;
                    // Without a Position, the first segment starts the box as a point at its
                    // negative end, then merges its positive end as a second point box.
                    boundingBox = new AxisAlignedBox3(n.X, segment.NegativeEnd.X, segment.NegativeEnd.Y, segment.NegativeEnd.Y, segment.NegativeEnd.Z, segment.NegativeEnd.Z);
                    boundingBox = boundingBox.Value.MergeWith(new AxisAlignedBox3(segment.PositiveEnd.X, segment.PositiveEnd.X, segment.PositiveEnd.Y, segment.PositiveEnd.Y, segment.PositiveEnd.Z, segment.PositiveEnd.Z));
                }
            }
            return boundingBox;
        }
        /// <summary>
        /// Builds the union of all per-entity boxes on first use and caches it. AttachMarkupEntity
        /// and DetachMarkupEntity clear the cache; state changes do not. Entities without a box are
        /// skipped. When no entity yields a box, the field stays null and the loop runs again on
        /// every call.
        /// </summary>
        public AxisAlignedBox3? GetBoundingBox()
        {
            if (!this.boundingBox.HasValue)
            {
                foreach (var markupEntity in this.MarkupEntityCollection)
                {
                    var result = MarkupEntities.CalculateMarkupBoundingBox(markupEntity);
                    if (result.HasValue)
                    {
                        if (this.boundingBox.HasValue)
                        {
                            this.boundingBox = this.boundingBox.Value.MergeWith(result.Value);
                        }
                        else
                        {
                            this.boundingBox = result;
                        }
                    }
                }
            }
            return this.boundingBox;
        }
        public bool Contains(MarkupEntity markupEntity)
        {
            return this.markupEntities.Contains(markupEntity);
        }
        /// <summary>
        /// Forwarded unchanged; this class keeps no copy of the bitmap.
        /// </summary>
        public void SetMarkupEntityStatePlacementBitmap(MarkupEntityState markupEntityState, Bitmap bitmap)
        {
            this.markupEntityRedlines.SetMarkupEntityStatePlacementBitmap(markupEntityState, bitmap);
        }
        /// <summary>
        /// Line materials are held only by the redlines object; the geometric queries here do not
        /// depend on them.
        /// </summary>
        public void SetMarkupEntityStateDefaultMaterialSegment3(MarkupEntityState markupEntityState, System.Drawing.Color lineColor, MarkupEntityLineWidth lineWidth)
        {
            this.markupEntityRedlines.SetMarkupEntityStateDefaultMaterialSegment3(markupEntityState, lineColor, lineWidth);
        }
        public void SetMarkupEntityStateDefaultMaterialSegment2(MarkupEntityState markupEntityState, System.Drawing.Color lineColor, MarkupEntityLineWidth lineWidth)
        {
            this.markupEntityRedlines.SetMarkupEntityStateDefaultMaterialSegment2(markupEntityState, lineColor, lineWidth);
        }
        /// <summary>
        /// Besides forwarding, records the font for the state so StoreTextScreenSize can measure
        /// text attached later. Text already attached keeps the sizes measured with the font in
        /// force when it was attached.
        /// </summary>
        public void SetMarkupEntityStateDefaultMaterialText(MarkupEntityState markupEntityState, System.Drawing.Color textColor, System.Drawing.Color backgroundColor, int fontPixelSize, string fontName)
        {
            this.markupEntityRedlines.SetMarkupEntityStateDefaultMaterialText(markupEntityState, textColor, backgroundColor, fontPixelSize, fontName);
            this.markupFontsByState[markupEntityState] = new MarkupFont(fontPixelSize, fontName);
        }
        /// <summary>
        /// Rejects an already attached entity with ArgumentException before anything changes. The
        /// redlines object is told first, then the entity is registered as Normal. Every text id is
        /// then measured under each state's font, which needs all three fonts set; otherwise the
        /// font dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public void AttachMarkupEntity(MarkupEntity markupEntity)
        {
            if (this.markupEntities.Contains(markupEntity))
            {
                throw new ArgumentException("MarkupEntity already attached", "markupEntity");
            }
            this.markupEntityRedlines.AttachMarkupEntity(markupEntity);
            // Any attach can change the union box, so the cache is cleared and rebuilt on the next
            // GetBoundingBox call.
            this.boundingBox = null;
            this.markupEntities.Add(markupEntity);
            this.markupEntitysByState[MarkupEntityState.Normal].Add(markupEntity);
            // Null for entities without Segment3 geometry; those get no dictionary entry.
            var boundingSphere = MarkupEntities.CalculateMarkupBoundingSphere(markupEntity);
            if (boundingSphere != null)
            {
                boundingSpheresByMarkup[markupEntity] = boundingSphere;
            }
            // Text ids come from a different collection per entity type. Only the text string is
            // needed for measuring, so the position outputs are discarded.
            if (markupEntity is MarkupEntityMultiMaterial)
            {
                MarkupEntityMultiMaterial multiMaterialMarkupEntity = markupEntity as MarkupEntityMultiMaterial;
                foreach (var id in multiMaterialMarkupEntity.MarkupTextsIdCollection)
                {
                    Vector2 origoOffset;
                    string text;
                    PositionVector positionVector;
                    multiMaterialMarkupEntity.GetMarkupText(id, out positionVector, out origoOffset, out text);
                    StoreTextScreenSize(markupEntity, id, text);
                }
            }
            else if (markupEntity is OrthogonalViewDependentMarkupEntity)
            {
                OrthogonalViewDependentMarkupEntity viewDependentMarkupEntity = markupEntity as OrthogonalViewDependentMarkupEntity;
                foreach (var id in viewDependentMarkupEntity.ViewTextsIdCollection)
                {
                    Vector2 origoOffset;
                    string text;
                    viewDependentMarkupEntity.GetViewText(id, out origoOffset, out text);
                    StoreTextScreenSize(markupEntity, id, text);
                }
            }
            else if (markupEntity is PerspectiveViewDependentMarkupEntity)
            {
                PerspectiveViewDependentMarkupEntity viewDependentMarkupEntity = markupEntity as PerspectiveViewDependentMarkupEntity;
                foreach (var id in viewDependentMarkupEntity.ViewTextsIdCollection)
                {
                    Vector2 origoOffset;
                    string text;
                    viewDependentMarkupEntity.GetViewText(id, out origoOffset, out text);
                    StoreTextScreenSize(markupEntity, id, text);
                }
            }
        }
        /// <summary>
        /// Throws ArgumentException for an entity that is not attached. Otherwise it tells the
        /// redlines object, clears the cached box, and removes the entity from every structure
        /// AttachMarkupEntity filled: the entity set, the one state set holding it, and its sphere
        /// and text sizes if it had any.
        /// </summary>
        public void DetachMarkupEntity(MarkupEntity markupEntity)
        {
            if (!this.markupEntities.Contains(markupEntity))
            {
                throw new ArgumentException("unknown MarkupEntity", "markupEntity");
            }
            this.markupEntityRedlines.DetachMarkupEntity(markupEntity);
            this.boundingBox = null;
            this.markupEntities.Remove(markupEntity);
            // An attached entity is in exactly one state set, so at most one of these branches
            // removes anything.
            if (this.markupEntitysByState[MarkupEntityState.Normal].Contains(markupEntity))
            {
                this.markupEntitysByState[MarkupEntityState.Normal].Remove(markupEntity);
            }
            else if (this.markupEntitysByState[MarkupEntityState.Highlighted].Contains(markupEntity))
            {
                this.markupEntitysByState[MarkupEntityState.Highlighted].Remove(markupEntity);
            }
            else if (this.markupEntitysByState[MarkupEntityState.Selected].Contains(markupEntity))
            {
                this.markupEntitysByState[MarkupEntityState.Selected].Remove(markupEntity);
            }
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
        /// Updates the redlines object first, then takes the entity out of whichever state set
        /// holds it and adds it to the requested one. An entity in no state set is not attached,
        /// and the ArgumentException is raised before the new set is touched. Setting the current
        /// state again removes and re-adds it, leaving the sets as they were. Text hit tests and
        /// picks then use the size measured for the new state.
        /// </summary>
        public void SetMarkupEntityState(MarkupEntity markupEntity, MarkupEntityState markupEntityState)
        {
            this.markupEntityRedlines.SetMarkupEntityState(markupEntity, markupEntityState);
            if (this.markupEntitysByState[MarkupEntityState.Normal].Contains(markupEntity))
            {
                this.markupEntitysByState[MarkupEntityState.Normal].Remove(markupEntity);
            }
            else if (this.markupEntitysByState[MarkupEntityState.Highlighted].Contains(markupEntity))
            {
                this.markupEntitysByState[MarkupEntityState.Highlighted].Remove(markupEntity);
            }
            else if (this.markupEntitysByState[MarkupEntityState.Selected].Contains(markupEntity))
            {
                this.markupEntitysByState[MarkupEntityState.Selected].Remove(markupEntity);
            }
            else
            {
                throw new ArgumentException("unknown MarkupEntity", "markupEntity");
            }
            this.markupEntitysByState[markupEntityState].Add(markupEntity);
        }
        /// <summary>
        /// Checks the three sets in turn; since each attached entity is in exactly one, the first
        /// match is its state. Every text hit test and text area pick calls this to choose which
        /// measured size to use.
        /// </summary>
        public MarkupEntityState GetMarkupEntityState(MarkupEntity markupEntity)
        {
            if (this.markupEntitysByState[MarkupEntityState.Normal].Contains(markupEntity))
            {
                return MarkupEntityState.Normal;
            }
            if (this.markupEntitysByState[MarkupEntityState.Highlighted].Contains(markupEntity))
            {
                return MarkupEntityState.Highlighted;
            }
            if (this.markupEntitysByState[MarkupEntityState.Selected].Contains(markupEntity))
            {
                return MarkupEntityState.Selected;
            }
            throw new ArgumentException("unknown MarkupEntity", "markupEntity");
        }
        /// <summary>
        /// Finds the Segment3 of any multi-material entity whose point nearest the pick ray appears
        /// closest to viewPosition in the view. Returns null with distanceToHit 1e+100 when nothing
        /// is found; otherwise distanceToHit is in view units. When planes are given, they restrict
        /// both the candidate spheres and the accepted points. The perspective variant runs the
        /// same steps.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntitySegment3Orthogonal(ViewProjection viewProjection, Vector2 viewPosition, IEnumerable<DynamicClippingPlane> planes, out double distanceToHit)
        {
            // 1e+100 stands for "no hit yet"; any real view distance is smaller.
            double distanceToClosestHit = 1e+100;
            MarkupEntityHitTestContext closestContext = null;

            var ray = viewProjection.PointAsRay(viewPosition);

            List<MarkupEntityMultiMaterial> hitResults = new List<MarkupEntityMultiMaterial>();
            double squareRadiusToDropped = 1e+100;
            MarkupEntityMultiMaterial markupDropped = null;
            // t0 projects the sphere center onto the ray's direction, cp is the ray point at that
            // parameter, and squareDist is the squared distance from center to ray. Spheres the
            // ray passes through are all kept; among spheres it misses, only the one with the
            // smallest gap squareDist − squareRadius is kept as a fallback. Example: radius 2 at
            // distance 1 gives 4 > 1, a candidate; radius 1 at distance 3 gives gap 8, the new
            // threshold.
            foreach (var item in this.boundingSpheresByMarkup)
            {
                // Only multi-material entities can have a sphere, so this cast only filters.
                var mem = item.Key as MarkupEntityMultiMaterial;
                if (mem != null)
                {
                    var boundingSphere = item.Value;
                    var diff = boundingSphere.Center - ray.Origin;
                    var t0 = ray.Direction.Dot(diff);
                    var cp = ray.Origin + t0 * ray.Direction;
                    double squareDist = (cp - boundingSphere.Center).SquaredLength;
                    var squareRadius = boundingSphere.Radius * boundingSphere.Radius;
                    // squareRadiusToDropped is only ever set to a non-negative gap. A sphere the
                    // ray passes through has a negative gap and always passes this first test.
                    if (squareDist - squareRadius < squareRadiusToDropped
                        && (planes == null || AreaPickBoundingSphere(boundingSphere, planes, totallyInside: false)))
                    {
                        if (squareRadius > squareDist)
                        {
                            hitResults.Add(mem);
                        }
                        else
                        {
                            squareRadiusToDropped = squareDist - squareRadius;
                            markupDropped = mem;
                        }
                    }
                }
            }

            // The nearest-miss entity is tested like the real candidates, so a click just outside
            // every sphere can still pick a segment; it wins only if its segments project nearer.
            if (markupDropped != null)
            {
                hitResults.Add(markupDropped);
            }

            foreach (var markup in hitResults)
            {
                foreach (var id in markup.Segments3IdCollection)
                {
                    var segments = markup.GetSegments3(id);
                    foreach (var segment in segments)
                    {
                        // Nearest point on the segment to the pick ray. With planes set, a point
                        // in a clipped-away region is skipped.
                        var point = DistanceSegment3.ClosestPointTo(segment, ray);

                        if (planes != null && !AreaPick3DPoint(point, planes))
                            continue;

                        // Comparing in view coordinates makes the choice depend on apparent
                        // distance on screen, not on world distance along the ray.
                        var viewPositionHit = viewProjection.WorldToView(point);
                        var distance = (viewPositionHit - viewPosition).Length;
                        if (distance < distanceToClosestHit)
                        {
                            distanceToClosestHit = distance;
                            // The context keeps the world point found on the segment, not a
                            // segment end.
                            closestContext = new MarkupEntityHitTestContext(markup, MarkupEntityPrimitiveType.Segment3, new PositionVector(point));
                        }
                    }
                }
            }

            distanceToHit = distanceToClosestHit;
            return closestContext;
        }

        /// <summary>
        /// Hit-tests everything except Segment3: anchor positions, Segment2 and text of
        /// multi-material entities, and view segments and view text of orthogonal view-dependent
        /// entities. Each candidate yields a view distance to viewPosition, and the smallest wins
        /// with its primitive type and point. Perspective view-dependent entities are skipped.
        /// Returns null and 1e+100 when no candidate qualifies.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntityOrthogonal(ViewProjection viewProjection, Vector2 viewPosition, IEnumerable<DynamicClippingPlane> planes, out double distanceToHit)
        {
            double distanceToClosestHit = 1e+100;
            MarkupEntityHitTestContext closestContext = null;

            var ray = viewProjection.PointAsRay(viewPosition);

            var viewSize = viewProjection.ViewSize;
            Vector3 deltaX;
            Vector3 deltaY;
            // In this orthogonal path, the delta vectors are computed once at the zero position
            // and reused for every origin. A view-unit offset divided by viewSize gives the
            // fraction of deltaX and deltaY to add.
            viewProjection.CalculateMarkupDeltaVectors(PositionVector.Zero, out deltaX, out deltaY);

            MarkupEntity markupDropped = null;
            double squareRadiusToDropped = 1e+100;
            foreach (var markup in this.MarkupEntityCollection)
            {
                // Positions are not compared as they are found. Only the one nearest the ray in
                // world terms (squared perpendicular distance) is remembered, and it competes by
                // view distance after the loop.
                if (markup.Position != null)
                {
                    var p = markup.Position.Value;
                    var diff = (Vector3)p - ray.Origin;
                    var t0 = ray.Direction.Dot(diff);
                    var cp = ray.Origin + t0 * ray.Direction;
                    double squareDist = (cp - (Vector3)p).SquaredLength;
                    if (squareDist < squareRadiusToDropped
                        && (planes == null || AreaPick3DPoint((Vector3)p, planes)))
                    {
                        markupDropped = markup;
                        squareRadiusToDropped = squareDist;
                    }
                }
                if (markup is MarkupEntityMultiMaterial)
                {
                    MarkupEntityMultiMaterial multiMaterialMarkupEntity = markup as MarkupEntityMultiMaterial;
                    foreach (var id in multiMaterialMarkupEntity.Segments2IdCollection)
                    {

                        PositionVector origo;
                        var segments = multiMaterialMarkupEntity.GetSegments2(id, out origo);
                        foreach (var segment in segments)
                        {
                            // Segment2 ends are in view units relative to origo. Example: with
                            // viewSize.X 800, an end at X 200 adds 0.25 of deltaX.
                            double startX = segment.NegativeEnd.X / viewSize.X;
                            double startY = segment.NegativeEnd.Y / viewSize.Y;
                            double endX = segment.PositiveEnd.X / viewSize.X;
                            double endY = segment.PositiveEnd.Y / viewSize.Y;
                            var globalSegment = new Segment3((Vector3)origo + deltaX * startX + deltaY * startY, (Vector3)origo + deltaX * endX + deltaY * endY);
                            var point = DistanceSegment3.ClosestPointTo(globalSegment, ray);

                            // AreaPick3DPoint accepts any point when planes is null, so no
                            // separate null check is needed here.
                            if (!AreaPick3DPoint(point, planes))
                                continue;

                            var viewPositionHit = viewProjection.WorldToView(point);
                            var distance = (viewPositionHit - viewPosition).Length;
                            if (distance < distanceToClosestHit)
                            {
                                distanceToClosestHit = distance;
                                closestContext = new MarkupEntityHitTestContext(markup as MarkupEntity, MarkupEntityPrimitiveType.Segment2, new PositionVector(point));
                            }
                        }
                    }
                    foreach (var id in multiMaterialMarkupEntity.MarkupTextsIdCollection)
                    {
                        PositionVector origo;
                        Vector2 origoOffset;
                        string text;
                        // Each state may use a different font, so the size used is the one
                        // measured for the entity's current state.
                        var markupEntityState = this.GetMarkupEntityState(markup as MarkupEntity);
                        // Indexing by entity and id relies on AttachMarkupEntity having measured
                        // this text id; an id absent there makes the indexer throw
                        // KeyNotFoundException.
                        if (multiMaterialMarkupEntity.GetMarkupText(id, out origo, out origoOffset, out text)
                            && this.textScreenSizesByMarkup[markup as MarkupEntity][id].ContainsKey(markupEntityState))
                        {
                            var textWidth = this.textScreenSizesByMarkup[markup as MarkupEntity][id][markupEntityState].Item1;
                            var textHeight = this.textScreenSizesByMarkup[markup as MarkupEntity][id][markupEntityState].Item2;
                            // point is the center of the text box: origo plus the text offset,
                            // plus half the width along deltaX and half the height along deltaY.
                            // Example: in an 800x600 view, an 80x20 text gives half-extents of
                            // 0.05 deltaX and about 0.0167 deltaY.
                            var offsetX = origoOffset.X / viewSize.X;
                            var offsetY = origoOffset.Y / viewSize.Y;
                            var deltaWidth = textWidth / 2d / viewSize.X;
                            var deltaHeight = textHeight / 2d / viewSize.Y;
                            var deltaWidthVector = deltaX * deltaWidth;
                            var deltaHeightVector = deltaY * deltaHeight;
                            var point = (Vector3)origo + deltaX * offsetX + deltaY * offsetY + deltaWidthVector + deltaHeightVector;
                            UnitVector3 signX;
                            UnitVector3 signY;
                            // A zero-length half vector, such as text of zero width, cannot be
                            // normalized, and that text is skipped instead of being tested as a
                            // degenerate rectangle.
                            if (deltaWidthVector.TryGetNormalized(out signX) && deltaHeightVector.TryGetNormalized(out signY))
                            {
                                var textRectangle = new Rectangle3(point, signX, signY, deltaWidthVector.Length, deltaHeightVector.Length);
                                // Takes the point on the world-space text rectangle closest to the
                                // ray, then filters it by the planes and compares its view
                                // distance as for segments.
                                var closestPoint = DistanceRectangle3.ClosestPointTo(textRectangle, ray);
                                if (AreaPick3DPoint(closestPoint, planes))
                                {
                                    var viewPositionHit = viewProjection.WorldToView(closestPoint);
                                    var distance = (viewPositionHit - viewPosition).Length;
                                    if (distance < distanceToClosestHit)
                                    {
                                        distanceToClosestHit = distance;
                                        closestContext = new MarkupEntityHitTestContext(markup as MarkupEntity, MarkupEntityPrimitiveType.Text, new PositionVector(closestPoint));
                                    }
                                }
                            }
                        }
                    }
                }
                else if (markup is OrthogonalViewDependentMarkupEntity)
                {
                    var viewDependentMarkupEntity = markup as OrthogonalViewDependentMarkupEntity;
                    // View-dependent entities take part only when the view reports them visible.
                    if (viewProjection.ViewDependentMarkupVisible(viewDependentMarkupEntity))
                    {

                        Vector2 offsetVector;
                        double scaleFactor;
                        // offsetVector and scaleFactor place the entity's view-unit geometry in
                        // the current view: each end is scaled, then offset.
                        viewProjection.GetOrthogonalViewDependentMarkupOrigoOffset(viewDependentMarkupEntity, out offsetVector, out scaleFactor);
                        foreach (var id in viewDependentMarkupEntity.ViewSegments2IdCollection)
                        {
                            var segments = viewDependentMarkupEntity.GetViewSegments2(id);
                            foreach (var originalSegment in segments)
                            {
                                var start = originalSegment.NegativeEnd * scaleFactor + offsetVector;
                                var end = originalSegment.PositiveEnd * scaleFactor + offsetVector;
                                // The comparison runs in a 2D space with its origin at the view
                                // center: the click is shifted by half the view size and the
                                // segment's Y is negated. Example: in an 800x600 view, a click at
                                // (500, 200) becomes (100, −100). The context carries Vector3.Zero
                                // because view geometry has no world point.
                                var sphereCenter = viewPosition - viewSize / 2d;
                                var sphereCenter3 = new Vector3(sphereCenter.X, sphereCenter.Y, 0d);
                                var segment3 = new Segment3(new Vector3(start.X, -start.Y, 0d), new Vector3(end.X, -end.Y, 0d));
                                var closestPoint = DistanceSegment3.ClosestPointTo(segment3, sphereCenter3);
                                var closestPoint2 = new Vector2(closestPoint.X, closestPoint.Y);
                                var distance = (closestPoint2 - sphereCenter).Length;
                                if (distance < distanceToClosestHit)
                                {
                                    distanceToClosestHit = distance;
                                    closestContext = new MarkupEntityHitTestContext(viewDependentMarkupEntity as MarkupEntity, MarkupEntityPrimitiveType.ViewSegment2, new PositionVector(Vector3.Zero));
                                }
                            }
                        }
                        foreach (var id in viewDependentMarkupEntity.ViewTextsIdCollection)
                        {
                            Vector2 origoOffset;
                            string text;
                            var markupEntityState = this.GetMarkupEntityState(viewDependentMarkupEntity as MarkupEntity);
                            if (viewDependentMarkupEntity.GetViewText(id, out origoOffset, out text)
                                && this.textScreenSizesByMarkup[viewDependentMarkupEntity as MarkupEntity][id].ContainsKey(markupEntityState))
                            {
                                var textWidth = this.textScreenSizesByMarkup[viewDependentMarkupEntity as MarkupEntity][id][markupEntityState].Item1;
                                var textHeight = this.textScreenSizesByMarkup[viewDependentMarkupEntity as MarkupEntity][id][markupEntityState].Item2;
                                // The offset is scaled, moved and Y-flipped, then added to the
                                // view center to give the text anchor. Example: 800x600 view,
                                // offset (10, 20) becomes (10, −20), anchor (410, 280). The box
                                // center lies half a width right and half a height lower in Y,
                                // with half the measured size as extents.
                                origoOffset = origoOffset * scaleFactor + offsetVector;
                                origoOffset.Y *= -1d;
                                var currentTextPosition = viewSize / 2d;
                                currentTextPosition += origoOffset;
                                var textBox = new Rectangle3(new Vector3(currentTextPosition.X + textWidth / 2d, currentTextPosition.Y - textHeight / 2d, 0), UnitVector3.UnitX, UnitVector3.UnitY, textWidth / 2d, textHeight / 2d);
                                var location = new Vector3(viewPosition.X, viewPosition.Y, 0d);
                                // The point-to-rectangle distance is zero when the click falls
                                // inside the box, so a click on the text beats nearby segments.
                                var distance = DistanceVector3.DistanceTo(location, textBox);
                                if (distance < distanceToClosestHit)
                                {
                                    distanceToClosestHit = distance;
                                    closestContext = new MarkupEntityHitTestContext(viewDependentMarkupEntity as MarkupEntity, MarkupEntityPrimitiveType.ViewText, new PositionVector(Vector3.Zero));
                                }
                            }
                        }
                    }
                }
            }
            // The one position nearest the ray now competes by view distance with whatever segment
            // or text was found.
            if (markupDropped != null)
            {
                var point = markupDropped.Position as PositionVector?;
                if (point != null && point.HasValue)
                {
                    var screenPointHit = viewProjection.WorldToView((Vector3)point.Value);
                    var distance = (screenPointHit - viewPosition).Length;
                    if (distance < distanceToClosestHit)
                    {
                        distanceToClosestHit = distance;
                        closestContext = new MarkupEntityHitTestContext(markupDropped, MarkupEntityPrimitiveType.Point, new PositionVector((Vector3)point.Value));
                    }
                }
            }
            distanceToHit = distanceToClosestHit;
            return closestContext;
        }

        /// <summary>
        /// Runs the same steps as HitTestMarkupEntitySegment3Orthogonal: a sphere filter with a
        /// nearest-miss fallback, then the segment point nearest the ray that projects closest to
        /// viewPosition.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntitySegment3Perspective(ViewProjection viewProjection, Vector2 viewPosition, IEnumerable<DynamicClippingPlane> planes, out double distanceToHit)
        {
            double distanceToClosestHit = 1e+100;
            MarkupEntityHitTestContext closestContext = null;

            var ray = viewProjection.PointAsRay(viewPosition);

            List<MarkupEntityMultiMaterial> hitResults = new List<MarkupEntityMultiMaterial>();
            double squareRadiusToDropped = 1e+100;
            MarkupEntityMultiMaterial markupDropped = null;
            foreach (var item in this.boundingSpheresByMarkup)
            {
                var mem = item.Key as MarkupEntityMultiMaterial;
                if (mem != null)
                {
                    var boundingSphere = item.Value;
                    var diff = boundingSphere.Center - ray.Origin;
                    var t0 = ray.Direction.Dot(diff);
                    var cp = ray.Origin + t0 * ray.Direction;
                    double squareDist = (cp - boundingSphere.Center).SquaredLength;
                    var squareRadius = boundingSphere.Radius * boundingSphere.Radius;
                    if (squareDist - squareRadius < squareRadiusToDropped
                        && (planes == null || AreaPickBoundingSphere(boundingSphere, planes, totallyInside: false)))
                    {
                        if (squareRadius > squareDist)
                        {
                            hitResults.Add(mem);
                        }
                        else
                        {
                            squareRadiusToDropped = squareDist - squareRadius;
                            markupDropped = mem;
                        }
                    }
                }
            }

            if (markupDropped != null)
            {
                hitResults.Add(markupDropped);
            }

            foreach (var markup in hitResults)
            {
                foreach (var id in markup.Segments3IdCollection)
                {
                    var segments = markup.GetSegments3(id);
                    foreach (var segment in segments)
                    {
                        var point = DistanceSegment3.ClosestPointTo(segment, ray);

                        if (planes != null && !AreaPick3DPoint(point, planes))
                            continue;

                        var viewPositionHit = viewProjection.WorldToView(point);
                        var distance = (viewPositionHit - viewPosition).Length;
                        if (distance < distanceToClosestHit)
                        {
                            distanceToClosestHit = distance;
                            closestContext = new MarkupEntityHitTestContext(markup as MarkupEntity, MarkupEntityPrimitiveType.Segment3, new PositionVector(point));
                        }
                    }
                }
            }

            distanceToHit = distanceToClosestHit;
            return closestContext;
        }
        /// <summary>
        /// Perspective counterpart of HitTestMarkupEntityOrthogonal. Anchor positions compete
        /// directly inside the loop, delta vectors are computed per origin with failures skipping
        /// that geometry, and perspective view-dependent entities use degree-based view
        /// coordinates. Orthogonal view-dependent entities are skipped.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntityPerspective(ViewProjection viewProjection, Vector2 viewPosition, IEnumerable<DynamicClippingPlane> planes, out double distanceToHit)
        {
            double distanceToClosestHit = 1e+100;
            MarkupEntityHitTestContext closestContext = null;

            var ray = viewProjection.PointAsRay(viewPosition);

            var viewSize = viewProjection.ViewSize;

            double squareRadiusToDropped = 1e+100;
            foreach (var markup in this.MarkupEntityCollection)
            {
                if (markup.Position != null)
                {
                    var p = markup.Position.Value;
                    var diff = (Vector3)p - ray.Origin;
                    var t0 = ray.Direction.Dot(diff);
                    var cp = ray.Origin + t0 * ray.Direction;

                    double squareDist = (cp - (Vector3)p).SquaredLength;
                    // A position replaces the current hit only if it lies nearer the ray in world
                    // terms than the last accepted position and nearer in view distance than the
                    // best hit. squareRadiusToDropped changes only when it wins.
                    if (squareDist < squareRadiusToDropped
                        && (planes == null || AreaPick3DPoint((Vector3)p, planes)))
                    {
                        var screenPointHit = viewProjection.WorldToView((Vector3)p);
                        var distance = (screenPointHit - viewPosition).Length;
                        if (distance < distanceToClosestHit)
                        {
                            distanceToClosestHit = distance;
                            squareRadiusToDropped = squareDist;
                            closestContext = new MarkupEntityHitTestContext(markup, MarkupEntityPrimitiveType.Point, new PositionVector((Vector3)p));
                        }
                    }
                }
                if (markup is MarkupEntityMultiMaterial)
                {
                    MarkupEntityMultiMaterial multiMaterialMarkupEntity = markup as MarkupEntityMultiMaterial;
                    foreach (var id in multiMaterialMarkupEntity.Segments2IdCollection)
                    {

                        PositionVector origo;
                        var segments = multiMaterialMarkupEntity.GetSegments2(id, out origo);

                        Vector3 deltaX;
                        Vector3 deltaY;
                        // The delta vectors are computed at this group's origo instead of once per
                        // view. When the view cannot compute them, the whole group is skipped.
                        if (viewProjection.CalculateMarkupDeltaVectors(new PositionVector((Vector3)origo), out deltaX, out deltaY))
                        {
                            foreach (var segment in segments)
                            {
                                double startX = segment.NegativeEnd.X / viewSize.X;
                                double startY = segment.NegativeEnd.Y / viewSize.Y;
                                double endX = segment.PositiveEnd.X / viewSize.X;
                                double endY = segment.PositiveEnd.Y / viewSize.Y;
                                var globalSegment = new Segment3((Vector3)origo + deltaX * startX + deltaY * startY, (Vector3)origo + deltaX * endX + deltaY * endY);
                                var point = DistanceSegment3.ClosestPointTo(globalSegment, ray);

                                if (!AreaPick3DPoint(point, planes))
                                    continue;

                                var viewPositionHit = viewProjection.WorldToView(point);
                                var distance = (viewPositionHit - viewPosition).Length;
                                if (distance < distanceToClosestHit)
                                {
                                    distanceToClosestHit = distance;
                                    closestContext = new MarkupEntityHitTestContext(markup as MarkupEntity, MarkupEntityPrimitiveType.Segment2, new PositionVector(point));
                                }
                            }
                        }
                    }
                    foreach (var id in multiMaterialMarkupEntity.MarkupTextsIdCollection)
                    {
                        PositionVector origo;
                        Vector2 origoOffset;
                        string text;
                        var markupEntityState = this.GetMarkupEntityState(markup as MarkupEntity);
                        if (multiMaterialMarkupEntity.GetMarkupText(id, out origo, out origoOffset, out text)
                            && this.textScreenSizesByMarkup[markup as MarkupEntity][id].ContainsKey(markupEntityState))
                        {
                            Vector3 deltaX;
                            Vector3 deltaY;
                            var textWidth = this.textScreenSizesByMarkup[markup as MarkupEntity][id][markupEntityState].Item1;
                            var textHeight = this.textScreenSizesByMarkup[markup as MarkupEntity][id][markupEntityState].Item2;

                            // Deltas depend on the text's own origo; once computed, the box is
                            // built as in the orthogonal case.
                            if (viewProjection.CalculateMarkupDeltaVectors(new PositionVector((Vector3)origo), out deltaX, out deltaY))
                            {
                                var offsetX = origoOffset.X / viewSize.X;
                                var offsetY = origoOffset.Y / viewSize.Y;
                                var deltaWidth = textWidth / 2d / viewSize.X;
                                var deltaHeight = textHeight / 2d / viewSize.Y;
                                var deltaWidthVector = deltaX * deltaWidth;
                                var deltaHeightVector = deltaY * deltaHeight;
                                var point = (Vector3)origo + deltaX * offsetX + deltaY * offsetY + deltaWidthVector + deltaHeightVector;
                                UnitVector3 signX;
                                UnitVector3 signY;
                                if (deltaWidthVector.TryGetNormalized(out signX) && deltaHeightVector.TryGetNormalized(out signY))
                                {
                                    var textRectangle = new Rectangle3(point, signX, signY, deltaWidthVector.Length, deltaHeightVector.Length);
                                    var closestPoint = DistanceRectangle3.ClosestPointTo(textRectangle, ray);
                                    if (AreaPick3DPoint(closestPoint, planes))
                                    {
                                        var viewPositionHit = viewProjection.WorldToView(closestPoint);
                                        var distance = (viewPositionHit - viewPosition).Length;
                                        if (distance < distanceToClosestHit)
                                        {
                                            distanceToClosestHit = distance;
                                            closestContext = new MarkupEntityHitTestContext(markup as MarkupEntity, MarkupEntityPrimitiveType.Text, new PositionVector(closestPoint));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (markup is PerspectiveViewDependentMarkupEntity)
                {
                    var viewDependentMarkupEntity = markup as PerspectiveViewDependentMarkupEntity;
                    if (viewProjection.ViewDependentMarkupVisible(viewDependentMarkupEntity))
                    {
                        foreach (var id in viewDependentMarkupEntity.ViewSegments2IdCollection)
                        {
                            var segments = viewDependentMarkupEntity.GetViewSegments2(id);
                            foreach (var originalSegment in segments)
                            {
                                double startX;
                                double startY;
                                // View segment ends are stored in degrees.
                                // ConvertDegreesToCoordinates turns them into view coordinates
                                // before the same center-relative, Y-flipped comparison used for
                                // orthogonal view segments.
                                viewProjection.ConvertDegreesToCoordinates(originalSegment.NegativeEnd.X, originalSegment.NegativeEnd.Y, out startX, out startY);
                                double endX;
                                double endY;
                                viewProjection.ConvertDegreesToCoordinates(originalSegment.PositiveEnd.X, originalSegment.PositiveEnd.Y, out endX, out endY);
                                var segment = new Segment3(new Vector3(startX, -startY, 0d), new Vector3(endX, -endY, 0d));
                                var sphereCenter = viewPosition - viewSize / 2d;
                                var sphereCenter3 = new Vector3(sphereCenter.X, sphereCenter.Y, 0d);
                                var closestPoint = DistanceSegment3.ClosestPointTo(segment, sphereCenter3);
                                var closestPoint2 = new Vector2(closestPoint.X, closestPoint.Y);
                                var distance = (closestPoint2 - sphereCenter).Length;
                                if (distance < distanceToClosestHit)
                                {
                                    distanceToClosestHit = distance;
                                    closestContext = new MarkupEntityHitTestContext(viewDependentMarkupEntity as MarkupEntity, MarkupEntityPrimitiveType.ViewSegment2, new PositionVector(Vector3.Zero));
                                }
                            }
                        }
                        foreach (var id in viewDependentMarkupEntity.ViewTextsIdCollection)
                        {
                            Vector2 origoOffset;
                            string text;
                            var markupEntityState = this.GetMarkupEntityState(viewDependentMarkupEntity as MarkupEntity);
                            if (viewDependentMarkupEntity.GetViewText(id, out origoOffset, out text)
                                && this.textScreenSizesByMarkup[viewDependentMarkupEntity as MarkupEntity][id].ContainsKey(markupEntityState))
                            {
                                var textWidth = this.textScreenSizesByMarkup[viewDependentMarkupEntity as MarkupEntity][id][markupEntityState].Item1;
                                var textHeight = this.textScreenSizesByMarkup[viewDependentMarkupEntity as MarkupEntity][id][markupEntityState].Item2;
                                double positionX;
                                double positionY;
                                // The offset is converted from degrees, its Y negated, and added
                                // to the view center; no scale factor or offset vector applies
                                // here.
                                viewProjection.ConvertDegreesToCoordinates(origoOffset.X, origoOffset.Y, out positionX, out positionY);
                                origoOffset.X = positionX;
                                origoOffset.Y = -positionY;
                                var currentTextPosition = viewSize / 2d;
                                currentTextPosition += origoOffset;
                                var textBox = new Rectangle3(new Vector3(currentTextPosition.X + textWidth / 2d, currentTextPosition.Y - textHeight / 2d, 0), UnitVector3.UnitX, UnitVector3.UnitY, textWidth / 2d, textHeight / 2d);
                                var location = new Vector3(viewPosition.X, viewPosition.Y, 0d);
                                var distance = DistanceVector3.DistanceTo(location, textBox);
                                if (distance < distanceToClosestHit)
                                {
                                    distanceToClosestHit = distance;
                                    closestContext = new MarkupEntityHitTestContext(viewDependentMarkupEntity as MarkupEntity, MarkupEntityPrimitiveType.ViewText, new PositionVector(Vector3.Zero));
                                }
                            }
                        }
                    }
                }
            }
            distanceToHit = distanceToClosestHit;
            return closestContext;
        }

        /// <summary>
        /// Returns every attached entity whose parts lie inside insidePlanes, wholly when
        /// totallyInside is set, otherwise at least in part. The entity type selects the test, and
        /// ignorePlanes reach only the multi-material one; entities of other types are never
        /// returned. A new list is built on each call.
        /// </summary>
        public IEnumerable<MarkupEntity> MarkupEntityPick(ViewProjection viewProjection, bool totallyInside, IEnumerable<DynamicClippingPlane> insidePlanes, IEnumerable<DynamicClippingPlane> ignorePlanes)
        {
            List<MarkupEntity> markupEntitiesPicked = new List<MarkupEntity>();
            foreach (var markupEntity in this.MarkupEntityCollection)
            {
                if (markupEntity is MarkupEntityMultiMaterial)
                {
                    if (AreaPickMarkupEntityMultiMaterial(viewProjection, totallyInside, insidePlanes, ignorePlanes, markupEntity as MarkupEntityMultiMaterial))
                    {
                        markupEntitiesPicked.Add(markupEntity);
                    }
                }
                else if (markupEntity is OrthogonalViewDependentMarkupEntity)
                {
                    if (AreaPickMarkupEntityOrthogonalViewDependent(viewProjection, totallyInside, insidePlanes, markupEntity as OrthogonalViewDependentMarkupEntity))
                    {
                        markupEntitiesPicked.Add(markupEntity);
                    }
                }
                else if (markupEntity is PerspectiveViewDependentMarkupEntity)
                {
                    if (AreaPickMarkupEntityPerspectiveViewDependent(viewProjection, totallyInside, insidePlanes, markupEntity as PerspectiveViewDependentMarkupEntity))
                    {
                        markupEntitiesPicked.Add(markupEntity);
                    }
                }
            }
            return markupEntitiesPicked;
        }
        /// <summary>
        /// Lifts a view-unit offset from position into world space through the delta vectors and
        /// tests that point against the planes. Example: offset (400, 300) in an 800x600 view lands
        /// at position + 0.5 deltaX + 0.5 deltaY.
        /// </summary>
        private static bool AreaPick25DPoint(Vector3 deltaX, Vector3 deltaY, Vector2 viewSize, PositionVector position, Vector2 offset, IEnumerable<DynamicClippingPlane> planes)
        {
            var scaleX = offset.X / viewSize.X;
            var scaleY = offset.Y / viewSize.Y;
            var global = (Vector3)position + deltaX * scaleX + deltaY * scaleY;

            return MarkupEntities.AreaPick3DPoint(global, planes);

        }
        /// <summary>
        /// Lifts each end of each Segment2 the same way, then passes the world segments to
        /// AreaPick3DSegments with the same mode and plane sets. An empty segment list yields false
        /// in both modes.
        /// </summary>
        private static bool AreaPick25DSegments(Vector3 deltaX, Vector3 deltaY, Vector2 viewSize, PositionVector position, IEnumerable<Segment2> segments, bool totallyInside, IEnumerable<DynamicClippingPlane> insidePlanes, IEnumerable<DynamicClippingPlane> ignorePlanes)
        {
            List<Segment3> globalSegments = new List<Segment3>();
            foreach (var segment in segments)
            {
                var startX = segment.NegativeEnd.X / viewSize.X;
                var startY = segment.NegativeEnd.Y / viewSize.Y;
                var endX = segment.PositiveEnd.X / viewSize.X;
                var endY = segment.PositiveEnd.Y / viewSize.Y;
                var globalSegment = new Segment3((Vector3)position + deltaX * startX + deltaY * startY, (Vector3)position + deltaX * endX + deltaY * endY);
                globalSegments.Add(globalSegment);
            }
            return MarkupEntities.AreaPick3DSegments(globalSegments, totallyInside, insidePlanes, ignorePlanes);
        }
        /// <summary>
        /// Adds the Segment3 geometry of one entity to the caller's counts: countObjects for a part
        /// that counts toward the pick, countObjectsHit when it also meets the inside test. A
        /// sphere wholly outside the ignore planes counts nothing. One wholly inside insidePlanes
        /// counts as hit without examining segments, and one partly inside sends the segments to
        /// the exact test.
        /// </summary>
        private static void AreaPickSegmentsBoundingSphere(BoundingSphere boundingSphere, MarkupEntityMultiMaterial markup, bool totallyInside, IEnumerable<DynamicClippingPlane> insidePlanes, IEnumerable<DynamicClippingPlane> ignorePlanes, ref int countObjects, ref int countObjectsHit)
        {
            if (ignorePlanes == null || AreaPickBoundingSphere(boundingSphere, ignorePlanes, totallyInside: false))
            {
                if (AreaPickBoundingSphere(boundingSphere, insidePlanes, totallyInside: true))
                {
                    countObjects++;
                    countObjectsHit++;
                }
                else if (AreaPickBoundingSphere(boundingSphere, insidePlanes, totallyInside: false))
                {
                    List<Segment3> globalSegments = new List<Segment3>();
                    foreach (var id in markup.Segments3IdCollection)
                    {
                        globalSegments.AddRange(markup.GetSegments3(id));
                    }
                    // If ignorePlanes clip away every segment, the entity is not counted;
                    // otherwise the part counts and the inside test decides the hit.
                    if (ignorePlanes == null || AreaPick3DSegments(globalSegments, false, ignorePlanes, null))
                    {
                        countObjects++;
                        if (AreaPick3DSegments(globalSegments, totallyInside, insidePlanes, ignorePlanes))
                        {
                            countObjectsHit++;
                        }
                    }
                }
                else if (ignorePlanes != null && !AreaPickBoundingSphere(boundingSphere, ignorePlanes, totallyInside: true))
                {
                    List<Segment3> globalSegments = new List<Segment3>();
                    foreach (var id in markup.Segments3IdCollection)
                    {
                        globalSegments.AddRange(markup.GetSegments3(id));
                    }
                    if (AreaPick3DSegments(globalSegments, totallyInside: false, planes: ignorePlanes, ignorePlanes: null))
                    {
                        countObjects++;
                    }
                }
                else
                {
                    countObjects++;
                }
            }
        }
        /// <summary>
        /// A point is inside when normal·point − Constant is at most zero for every plane, and one
        /// positive value rejects it. Null or empty plane lists accept every point. Example: normal
        /// (0,0,1), constant 5, point at z 7 gives 2 &gt; 0, outside.
        /// </summary>
        private static bool AreaPick3DPoint(Vector3 point, IEnumerable<DynamicClippingPlane> planes)
        {
            if (planes == null)
            {
                return true;
            }
            foreach (var dynamicPlane in planes)
            {
                var clippingPlane = new Plane3(dynamicPlane.Direction, dynamicPlane.Position);
                var distance = point.Dot(clippingPlane.Normal) - clippingPlane.Constant;
                if (distance > 0d)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// With totallyInside, the sphere must be at least a radius behind every plane (distance +
        /// radius ≤ 0). Otherwise it is rejected only when it is more than a radius in front of a
        /// single plane, so this partial test is coarse, and AreaPickSegmentsBoundingSphere follows
        /// a partial pass with segment tests. Example: distance 3 and radius 2 fail both tests (5
        /// &gt; 0 and 1 &gt; 0).
        /// </summary>
        private static bool AreaPickBoundingSphere(BoundingSphere boundingSphere, IEnumerable<DynamicClippingPlane> insidePlanes, bool totallyInside)
        {
            if (totallyInside)
            {
                foreach (var dynamicPlane in insidePlanes)
                {
                    var clippingPlane = new Plane3(dynamicPlane.Direction, dynamicPlane.Position);
                    var distance = boundingSphere.Center.Dot(clippingPlane.Normal) - clippingPlane.Constant;
                    if (distance + boundingSphere.Radius > 0d)
                    {
                        return false;
                    }
                }
                return true;
            }
            foreach (var dynamicPlane in insidePlanes)
            {
                var clippingPlane = new Plane3(dynamicPlane.Direction, dynamicPlane.Position);
                var distance = boundingSphere.Center.Dot(clippingPlane.Normal) - clippingPlane.Constant;
                if (distance - boundingSphere.Radius > 0d)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Each segment is first cut to its part inside ignorePlanes, or kept whole when they are
        /// null; segments wholly outside them are ignored. Totally inside: every kept segment needs
        /// both ends inside planes, which for an intersection of half-spaces covers the whole
        /// segment, and at least one segment must be kept. Partly inside: one kept segment with an
        /// end inside, or crossing the region with both ends outside, suffices.
        /// </summary>
        private static bool AreaPick3DSegments(IEnumerable<Segment3> segments, bool totallyInside, IEnumerable<DynamicClippingPlane> planes, IEnumerable<DynamicClippingPlane> ignorePlanes)
        {
            if (totallyInside)
            {
                bool dropped = true;
                foreach (var segment in segments)
                {
                    var segmentClipped = segment;
                    if (ignorePlanes == null || ClipSegment(ref segmentClipped, ignorePlanes))
                    {
                        dropped = false;
                        if (!AreaPick3DPoint(segmentClipped.NegativeEnd, planes) || !AreaPick3DPoint(segmentClipped.PositiveEnd, planes))
                        {
                            return false;
                        }
                    }
                }
                // dropped stays true when there were no segments or ignorePlanes removed them all,
                // and then nothing counts as totally inside.
                return !dropped;
            }
            foreach (var segment in segments)
            {
                var segmentClipped = segment;
                if (ignorePlanes == null || ClipSegment(ref segmentClipped, ignorePlanes))
                {
                    if (AreaPick3DPoint(segmentClipped.NegativeEnd, planes) || AreaPick3DPoint(segmentClipped.PositiveEnd, planes))
                    {
                        return true;
                    }
                    // A copy is clipped against planes; a true result with a changed Extent means
                    // part of the segment lies inside although both ends are outside. Example:
                    // ends at x −5 and x 5 with planes x ≤ 1 and x ≥ −1 clip to −1..1.
                    var clippedSegment = segmentClipped;
                    if (ClipSegment(ref clippedSegment, planes) && clippedSegment.Extent != segmentClipped.Extent)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Cuts the segment, passed by ref, against each plane in turn, keeping the part on the
        /// non-positive side. Returns false as soon as both ends lie strictly in front of one
        /// plane; otherwise returns true. Example: ends at z 0 and z 10 against normal (0,0,1),
        /// constant 5: the positive end's value 5 &gt; 0, so it becomes the point at z 5.
        /// </summary>
        private static bool ClipSegment(ref Segment3 segment, IEnumerable<DynamicClippingPlane> planes)
        {
            foreach (var dynamicPlane in planes)
            {
                var clippingPlane = new Plane3(dynamicPlane.Direction, dynamicPlane.Position);
                var distanceNegative = segment.NegativeEnd.Dot(clippingPlane.Normal) - clippingPlane.Constant;
                var distancePositive = segment.PositiveEnd.Dot(clippingPlane.Normal) - clippingPlane.Constant;

                if (distanceNegative > 0d && distancePositive > 0d)
                {
                    return false;
                }
                var intersection = IntersectionSegment3.IntersectionWith(segment, clippingPlane);
                if (intersection != null)
                {
                    // Only a strict sign change replaces an end. When an end lies exactly on the
                    // plane, neither branch applies and the segment is left as it is.
                    if (distanceNegative > 0d && distancePositive < 0d)
                    {
                        segment = new Segment3(intersection.Value, segment.PositiveEnd);
                    }
                    else if (distancePositive > 0d && distanceNegative < 0d)
                    {
                        segment = new Segment3(segment.NegativeEnd, intersection.Value);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// The center is the mean of all Segment3 end points, counted once per segment, so a point
        /// shared by two segments weighs twice. The radius is the largest distance from center to
        /// any end, kept squared until the final Math.Sqrt, and since a ball is convex it contains
        /// every segment. Returns null without Segment3 ends, including for every
        /// non-multi-material entity. Example: segment (0,0,0)-(4,0,0) gives center (2,0,0), radius
        /// 2.
        /// </summary>
        private static BoundingSphere CalculateMarkupBoundingSphere(MarkupEntity markupEntity)
        {
            BoundingSphere boundingSphere = null;

            Vector3 center = Vector3.Zero;
            int numberOfPositions = 0;
            var globalSegments = new List<Segment3>();
            if (markupEntity is MarkupEntityMultiMaterial)
            {
                MarkupEntityMultiMaterial multiMaterialMarkupEntity = markupEntity as MarkupEntityMultiMaterial;
                foreach (var id in multiMaterialMarkupEntity.Segments3IdCollection)
                {
                    globalSegments.AddRange(multiMaterialMarkupEntity.GetSegments3(id));
                }
            }
            foreach (var segment in globalSegments)
            {
                center += segment.NegativeEnd;
                center += segment.PositiveEnd;
                numberOfPositions += 2;
            }

            if (numberOfPositions > 0)
            {
                center /= numberOfPositions;
                var radius = 0d;
                foreach (var segment in globalSegments)
                {
                    var squareRadius = (segment.NegativeEnd - center).SquaredLength;
                    if (radius < squareRadius)
                    {
                        radius = squareRadius;
                    }
                    squareRadius = (segment.PositiveEnd - center).SquaredLength;
                    if (radius < squareRadius)
                    {
                        radius = squareRadius;
                    }
                }
                boundingSphere = new BoundingSphere(center, Math.Sqrt(radius));
            }

            return boundingSphere;
        }
        /// <summary>
        /// Measures text with WPF FormattedText in the given font family. The em size is
        /// fontPixelSize times dpiX / 72, where dpiX comes via reflection from a non-public static
        /// SystemParameters property; at 96 dpi a 12 pixel font gives 16. Width and height are in
        /// WPF device-independent units, and the method always returns true.
        /// </summary>
        private static bool CalculateTextScreenSize(string text, int fontPixelSize, string fontName, out double width, out double height)
        {
            PropertyInfo customPinfo = typeof(System.Windows.SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static);
            var dpiX = (int)customPinfo.GetValue(null, null);
            var typeFace = new Typeface(fontName);
            var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeFace, fontPixelSize * dpiX / 72d, System.Windows.Media.Brushes.Black);
            width = formattedText.Width;
            height = formattedText.Height;
            return true;
        }
        /// <summary>
        /// Creates the entity's entry on first use and replaces any earlier entry for this text id.
        /// It then stores width and height for each of the three states, measured with that state's
        /// font. All three fonts must already be set, because markupFontsByState otherwise has no
        /// entry and its indexer throws KeyNotFoundException.
        /// </summary>
        private void StoreTextScreenSize(MarkupEntity markupEntity, int textId, string text)
        {
            if (!this.textScreenSizesByMarkup.ContainsKey(markupEntity))
            {
                this.textScreenSizesByMarkup[markupEntity] = new Dictionary<int, Dictionary<MarkupEntityState, Tuple<double, double>>>();
            }
            this.textScreenSizesByMarkup[markupEntity][textId] = new Dictionary<MarkupEntityState, Tuple<double, double>>();
            double normalSizeX;
            double normalSizeY;
            if (MarkupEntities.CalculateTextScreenSize(text, this.markupFontsByState[MarkupEntityState.Normal].FontPixelSize, this.markupFontsByState[MarkupEntityState.Normal].FontName, out normalSizeX, out normalSizeY))
            {
                this.textScreenSizesByMarkup[markupEntity][textId][MarkupEntityState.Normal] = new Tuple<double, double>(normalSizeX, normalSizeY);
            }
            double highlightedSizeX;
            double highlightedSizeY;
            if (MarkupEntities.CalculateTextScreenSize(text, this.markupFontsByState[MarkupEntityState.Highlighted].FontPixelSize, this.markupFontsByState[MarkupEntityState.Highlighted].FontName, out highlightedSizeX, out highlightedSizeY))
            {
                this.textScreenSizesByMarkup[markupEntity][textId][MarkupEntityState.Highlighted] = new Tuple<double, double>(highlightedSizeX, highlightedSizeY);
            }
            double selectedSizeX;
            double selectedSizeY;
            if (MarkupEntities.CalculateTextScreenSize(text, this.markupFontsByState[MarkupEntityState.Selected].FontPixelSize, this.markupFontsByState[MarkupEntityState.Selected].FontName, out selectedSizeX, out selectedSizeY))
            {
                this.textScreenSizesByMarkup[markupEntity][textId][MarkupEntityState.Selected] = new Tuple<double, double>(selectedSizeX, selectedSizeY);
            }
        }

        /// <summary>
        /// Counts the entity's parts in pickedObjects (its Position if any, each view segment group
        /// and each view text) and the parts meeting the pick in intersectObjects. View geometry is
        /// scaled and offset as in the hit test, then lifted from the view-dependent origo through
        /// deltas taken at the zero position. totallyInside needs every counted part hit; otherwise
        /// one hit suffices, and both modes need at least one hit.
        /// </summary>
        private bool AreaPickMarkupEntityOrthogonalViewDependent(ViewProjection viewProjection, bool totallyInside, IEnumerable<DynamicClippingPlane> planes, OrthogonalViewDependentMarkupEntity markup)
        {
            var pickedObjects = 0;
            var intersectObjects = 0;
            if (markup.Position != null)
            {
                pickedObjects++;
                if (AreaPick3DPoint((Vector3)markup.Position.Value, planes))
                {
                    intersectObjects++;
                }
            }
            // When the view does not show the entity, only its Position can be tested.
            if (viewProjection.ViewDependentMarkupVisible(markup))
            {
                Vector2 offsetVector;
                double viewDependentScaleFactor;
                viewProjection.GetOrthogonalViewDependentMarkupOrigoOffset(markup, out offsetVector, out viewDependentScaleFactor);
                var origo = viewProjection.GetViewDependentMarkupOrigo();
                Vector3 deltaX;
                Vector3 deltaY;
                viewProjection.CalculateMarkupDeltaVectors(PositionVector.Zero, out deltaX, out deltaY);
                foreach (var id in markup.ViewSegments2IdCollection)
                {
                    pickedObjects++;
                    var segments = new List<Segment2>();
                    foreach (var originalSegment in markup.GetViewSegments2(id))
                    {
                        var start = originalSegment.NegativeEnd * viewDependentScaleFactor + offsetVector;
                        var end = originalSegment.PositiveEnd * viewDependentScaleFactor + offsetVector;
                        segments.Add(new Segment2(start, end));
                    }
                    // Each group passes its lifted segments in the requested mode, with no ignore
                    // planes.
                    if (AreaPick25DSegments(deltaX, deltaY, viewProjection.ViewSize, origo, segments, totallyInside, planes, null))
                    {
                        intersectObjects++;
                    }
                }
                foreach (var id in markup.ViewTextsIdCollection)
                {
                    pickedObjects++;
                    Vector2 origoOffset;
                    string text;
                    var markupEntityState = this.GetMarkupEntityState(markup as MarkupEntity);
                    // A text whose string or measured size is unavailable still counts as a part
                    // but can never be hit, so it makes a totally-inside pick fail.
                    if (markup.GetViewText(id, out origoOffset, out text) && textScreenSizesByMarkup[markup as MarkupEntity][id].ContainsKey(markupEntityState))
                    {
                        var textWidth = textScreenSizesByMarkup[markup as MarkupEntity][id][markupEntityState].Item1;
                        var textHeight = textScreenSizesByMarkup[markup as MarkupEntity][id][markupEntityState].Item2;
                        // The text box becomes four outline segments from the scaled anchor, up by
                        // the measured height and right by the width in view units, so the pick
                        // tests its outline.
                        var start = origoOffset * viewDependentScaleFactor + offsetVector;
                        var segments = new List<Segment2>();
                        var startPoint = start;
                        var endPoint = start + new Vector2(0d, textHeight);
                        var rightPoint = start + new Vector2(textWidth, textHeight);
                        var rightBottomPoint = start + new Vector2(textWidth, 0d);
                        segments.Add(new Segment2(startPoint, endPoint));
                        segments.Add(new Segment2(endPoint, rightPoint));
                        segments.Add(new Segment2(rightPoint, rightBottomPoint));
                        segments.Add(new Segment2(rightBottomPoint, startPoint));
                        if (AreaPick25DSegments(deltaX, deltaY, viewProjection.ViewSize, origo, segments, totallyInside, planes, null))
                        {
                            intersectObjects++;
                        }
                    }
                }
            }
            // Reads as (totallyInside and every part hit) or not totallyInside, and then needs at
            // least one hit. Example: Position hit and one view segment missed give picked 2, hit
            // 1: false when totally inside, true otherwise.
            if (totallyInside && pickedObjects == intersectObjects || !totallyInside)
            {
                if (intersectObjects > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Perspective counterpart with the same counting and result rule. Deltas are taken at the
        /// view-dependent origo, and the whole view part is skipped when they cannot be computed.
        /// </summary>
        private bool AreaPickMarkupEntityPerspectiveViewDependent(ViewProjection viewProjection, bool totallyInside, IEnumerable<DynamicClippingPlane> planes, PerspectiveViewDependentMarkupEntity markup)
        {
            var pickedObjects = 0;
            var intersectObjects = 0;
            if (markup.Position != null)
            {
                pickedObjects++;
                if (AreaPick3DPoint((Vector3)markup.Position.Value, planes))
                {
                    intersectObjects++;
                }
            }
            var origo = viewProjection.GetViewDependentMarkupOrigo();
            var viewSize = viewProjection.ViewSize;
            Vector3 deltaX;
            Vector3 deltaY;

            if (viewProjection.ViewDependentMarkupVisible(markup) && viewProjection.CalculateMarkupDeltaVectors(origo, out deltaX, out deltaY))
            {
                double maximumU;
                double maximumV;
                // Segment ends are in degrees; dividing by the view's angular extents maximumU and
                // maximumV gives the fraction of deltaX and deltaY. Example: with maximumU 60, an
                // end at 15 degrees adds 0.25 of deltaX.
                viewProjection.GetPerspectiveViewDegrees(out maximumU, out maximumV);
                foreach (var id in markup.ViewSegments2IdCollection)
                {
                    pickedObjects++;
                    List<Segment3> segments = new List<Segment3>();
                    foreach (var originalSegment in markup.GetViewSegments2(id))
                    {
                        var startX = originalSegment.NegativeEnd.X / maximumU;
                        var startY = originalSegment.NegativeEnd.Y / maximumV;
                        var endX = originalSegment.PositiveEnd.X / maximumU;
                        var endY = originalSegment.PositiveEnd.Y / maximumV;
                        var segment = new Segment3((Vector3)origo + deltaX * startX + deltaY * startY, (Vector3)origo + deltaX * endX + deltaY * endY);
                        segments.Add(segment);
                    }
                    if (AreaPick3DSegments(segments, totallyInside, planes, null))
                    {
                        intersectObjects++;
                    }
                }
                foreach (var id in markup.ViewTextsIdCollection)
                {
                    pickedObjects++;
                    Vector2 origoOffset;
                    string text;
                    var markupEntityState = this.GetMarkupEntityState(markup as MarkupEntity);
                    if (markup.GetViewText(id, out origoOffset, out text) && textScreenSizesByMarkup[markup as MarkupEntity][id].ContainsKey(markupEntityState))
                    {
                        var textWidth = textScreenSizesByMarkup[markup as MarkupEntity][id][markupEntityState].Item1;
                        var textHeight = textScreenSizesByMarkup[markup as MarkupEntity][id][markupEntityState].Item2;
                        double positionX;
                        double positionY;
                        // Text anchors go through ConvertDegreesToCoordinates into view units
                        // instead. Their outline then passes through AreaPick25DSegments, which
                        // divides by viewSize.
                        viewProjection.ConvertDegreesToCoordinates(origoOffset.X, origoOffset.Y, out positionX, out positionY);
                        origoOffset.X = positionX;
                        origoOffset.Y = positionY;
                        var segments = new List<Segment2>();
                        var startPoint = origoOffset;
                        var endPoint = origoOffset + new Vector2(0d, textHeight);
                        var rightPoint = origoOffset + new Vector2(textWidth, textHeight);
                        var rightBottomPoint = origoOffset + new Vector2(textWidth, 0d);
                        segments.Add(new Segment2(startPoint, endPoint));
                        segments.Add(new Segment2(endPoint, rightPoint));
                        segments.Add(new Segment2(rightPoint, rightBottomPoint));
                        segments.Add(new Segment2(rightBottomPoint, startPoint));
                        if (AreaPick25DSegments(deltaX, deltaY, viewSize, origo, segments, totallyInside, planes, null))
                        {
                            intersectObjects++;
                        }
                    }
                }
            }
            if (totallyInside && pickedObjects == intersectObjects || !totallyInside)
            {
                if (intersectObjects > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Tests the Position, the Segment3 geometry through its sphere, each Segment2 group and
        /// each text outline. ignorePlanes decide whether a part counts at all: only parts reaching
        /// inside them, or every part when they are null, enter pickedObjects. In partial mode the
        /// first part found inside returns true at once; in totally-inside mode every counted part
        /// must be hit and at least one must exist.
        /// </summary>
        private bool AreaPickMarkupEntityMultiMaterial(ViewProjection viewProjection, bool totallyInside, IEnumerable<DynamicClippingPlane> insidePlanes, IEnumerable<DynamicClippingPlane> ignorePlanes, MarkupEntityMultiMaterial markup)
        {
            var pickedObjects = 0;
            var intersectObjects = 0;
            if (markup.Position != null)
            {
                // AreaPick3DPoint accepts everything for null planes, so with ignorePlanes null
                // the Position always counts. For the same reason, the Segment2 and text checks
                // below count every part.
                if (ignorePlanes == null || AreaPick3DPoint((Vector3)markup.Position.Value, ignorePlanes))
                {
                    pickedObjects++;
                    if (AreaPick3DPoint((Vector3)markup.Position.Value, insidePlanes))
                    {
                        intersectObjects++;
                        if (!totallyInside)
                        {
                            return true;
                        }
                    }
                }
            }
            // Only entities with Segment3 geometry have a sphere; the helper updates both counters
            // by ref.
            if (boundingSpheresByMarkup.ContainsKey(markup))
            {
                AreaPickSegmentsBoundingSphere(boundingSpheresByMarkup[markup], markup, totallyInside, insidePlanes, ignorePlanes, ref pickedObjects, ref intersectObjects);
                if (!totallyInside && intersectObjects > 0)
                {
                    return true;
                }
            }
            foreach (var id in markup.Segments2IdCollection)
            {
                PositionVector origo;
                var segments = markup.GetSegments2(id, out origo);
                Vector3 deltaX;
                Vector3 deltaY;
                if (viewProjection.CalculateMarkupDeltaVectors(origo, out deltaX, out deltaY))
                {
                    // The first call asks whether any of the group lies inside ignorePlanes. The
                    // second asks whether the group is inside insidePlanes in the requested mode,
                    // judged on its part inside ignorePlanes.
                    if (AreaPick25DSegments(deltaX, deltaY, viewProjection.ViewSize, origo, segments, false, ignorePlanes, null))
                    {
                        pickedObjects++;
                        if (AreaPick25DSegments(deltaX, deltaY, viewProjection.ViewSize, origo, segments, totallyInside, insidePlanes, ignorePlanes))
                        {
                            intersectObjects++;
                            if (!totallyInside)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            foreach (var id in markup.MarkupTextsIdCollection)
            {
                PositionVector origo;
                Vector2 origoOffset;
                string text;
                var markupEntityState = this.GetMarkupEntityState(markup as MarkupEntity);
                if (markup.GetMarkupText(id, out origo, out origoOffset, out text) && textScreenSizesByMarkup[markup as MarkupEntity][id].ContainsKey(markupEntityState))
                {
                    var textWidth = textScreenSizesByMarkup[markup as MarkupEntity][id][markupEntityState].Item1;
                    var textHeight = textScreenSizesByMarkup[markup as MarkupEntity][id][markupEntityState].Item2;
                    // The outline starts at origoOffset in view units and is lifted from the
                    // text's own origo with its own delta vectors.
                    var segments = new List<Segment2>();
                    var startPoint = origoOffset;
                    var endPoint = origoOffset + new Vector2(0d, textHeight);
                    var rightPoint = origoOffset + new Vector2(textWidth, textHeight);
                    var rightBottomPoint = origoOffset + new Vector2(textWidth, 0d);
                    segments.Add(new Segment2(startPoint, endPoint));
                    segments.Add(new Segment2(endPoint, rightPoint));
                    segments.Add(new Segment2(rightPoint, rightBottomPoint));
                    segments.Add(new Segment2(rightBottomPoint, startPoint));
                    Vector3 deltaX;
                    Vector3 deltaY;
                    if (viewProjection.CalculateMarkupDeltaVectors(origo, out deltaX, out deltaY))
                    {
                        if (AreaPick25DSegments(deltaX, deltaY, viewProjection.ViewSize, origo, segments, false, ignorePlanes, null))
                        {
                            pickedObjects++;
                            if (AreaPick25DSegments(deltaX, deltaY, viewProjection.ViewSize, origo, segments, totallyInside, insidePlanes, ignorePlanes))
                            {
                                intersectObjects++;
                                if (!totallyInside)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // Partial mode reaches this point only when nothing was hit, giving false;
            // totally-inside mode needs every counted part hit.
            if (intersectObjects > 0 && pickedObjects == intersectObjects)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Releases the redlines object through Dispose(true) and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #region Protected virtual methods
        /// <summary>
        /// Only a disposing call releases markupEntityRedlines; with false, nothing is done.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.markupEntityRedlines.Dispose();
            }
        }
        #endregion
        /// <summary>
        /// Font family and pixel size for one state, used to measure text when an entity is
        /// attached.
        /// </summary>
        private class MarkupFont
        {
            public MarkupFont(int fontPixelSize, string fontName)
            {
                this.FontPixelSize = fontPixelSize;
                this.FontName = fontName;
            }

            public int FontPixelSize { get; private set; }
            public string FontName { get; private set; }
        }
        /// <summary>
        /// Sphere around all Segment3 end points of one entity, used to filter hit tests and area
        /// picks before segment-level tests.
        /// </summary>
        private class BoundingSphere
        {
            public BoundingSphere(Vector3 center, double radius)
            {
                this.Center = center;
                this.Radius = radius;
            }

            public Vector3 Center { get; private set; }
            public double Radius { get; private set; }

        }
    }
}
