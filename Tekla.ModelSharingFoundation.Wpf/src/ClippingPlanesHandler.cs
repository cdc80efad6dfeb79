namespace Tekla.ModelSharingFoundation.Wpf {
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    using Tekla.Common.Geometry;

    using Tekla.ModelSharingFoundation.Data;
    using Tekla.ModelSharingFoundation.GeometricModel;
    using Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records;
    using Tekla.ModelSharingFoundation.InteropDx;

    /// <summary>
    /// Handles the representation of the clipping planes, i.o.w. the plane above the cube that shows the plane with the distance from the clipping plane markup.
    /// The clipping plane handler also handles the surface in the <see cref="EngineDX" /> and the clipping plane in the <see cref="ViewDX" />. The last mentioned 
    /// won't actually move the cube, it will prevent geometric objects to be painted when a certain treshold from the plane is exceeded.
    /// </summary>
    internal class ClippingPlanesHandler {
        /// <summary>
        /// Holds a reference to the <see cref="EngineDX" />.
        /// </summary>
        private readonly EngineDX engineDx;

        /// <summary>
        /// Holds a reference to the <see cref="ViewDX" />.
        /// </summary>
        private readonly ViewDX viewDx;

        /// <summary>
        /// A dictionary holding for each <see cref="DynamicClippingPlane" /> its <see cref="ClippingPlaneStorage" /> holding:
        /// * The velocity plane markup in the <see cref="ViewDX" />, the outline of the clipping plane.
        /// * The <see cref="ViewDX" /> id of the clipping plane that will prevent geometric objects to be painted when a certain treshold from the plane is exceeded.
        /// * The surface of the velocity plane in the <see cref="EngineDX" />.
        /// </summary>
        private readonly Dictionary<DynamicClippingPlane, ClippingPlaneStorage> clippingPlaneLookup = new Dictionary<DynamicClippingPlane, ClippingPlaneStorage>();

        /// <summary>
        /// The <see cref="MarkupEntityType" /> of the velocity plane markup texts.
        /// </summary>
        private readonly MarkupEntityType clippingPlaneMarkupType;

        /// <summary>
        /// Holds a reference to the <see cref="MarkupsHandler" />.
        /// </summary>
        private readonly MarkupsHandler markupsHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClippingPlanesHandler" /> class.
        /// </summary>
        /// <param name="engineDx">The <see cref="EngineDX" /> this class will use.</param>
        /// <param name="viewDx">The <see cref="ViewDX" /> this class will use.</param>
        /// <param name="handler">The <see cref="MarkupsHandler" /> this class will use.</param>
        internal ClippingPlanesHandler(EngineDX engineDx, ViewDX viewDx, MarkupsHandler handler) {
            this.engineDx = engineDx;
            this.viewDx = viewDx;
            this.markupsHandler = handler;

            // Initialise the markup type for the velocity plane markup.
            var activeMarkupMaterial = new MarkupEntityTextMaterial(Color.Black, Color.Black, 8, "Arial");
            var activeMarkupLineMaterial = new MarkupEntityMaterial(Color.Black, MarkupEntityLineWidth.Narrow);
            // The black presentation is passed first to MarkupEntityType below, so it serves as
            // state 0.
            var state0Presentation = new MarkupEntityPresentation(new Bitmap(Properties.Resources.Clip36_bw), activeMarkupLineMaterial, activeMarkupLineMaterial, activeMarkupMaterial);

            var normalMarkupMaterial = new MarkupEntityTextMaterial(Color.Black, Color.Black, 8, "Arial");
            var normalMarkupLineMaterial = new MarkupEntityMaterial(Color.FromArgb(255, 67, 153, 238), Tekla.ModelSharingFoundation.GeometricModel.MarkupEntityLineWidth.Narrow);
            var state1Presentation = new MarkupEntityPresentation(new Bitmap(Properties.Resources.Clip36_blue), normalMarkupLineMaterial, normalMarkupLineMaterial, normalMarkupMaterial);

            // The blue presentation is passed for both the second and third states, so those two
            // states look the same.
            this.clippingPlaneMarkupType = new MarkupEntityType(state0Presentation, state1Presentation, state1Presentation);
        }

        /// <summary>
        /// Handles a <see cref="DynamicClippingPlaneChange" />. 
        /// * If a new <see cref="DynamicClippingPlane" /> is added the method <see cref="ClippingPlanesHandler.Attach(DynamicClippingPlane, AxisAlignedBox3, bool)" /> will be called.
        /// * If a <see cref="DynamicClippingPlane" /> is removed the method <see cref="ClippingPlanesHandler.Detach(DynamicClippingPlane)" /> will be called.
        /// * If a <see cref="DynamicClippingPlane" /> is updated the method <see cref="ClippingPlanesHandler.Detach(DynamicClippingPlane)" /> will first be called,
        /// followed-up by  the method <see cref="ClippingPlanesHandler.Attach(DynamicClippingPlane, AxisAlignedBox3, bool)" />.
        /// </summary>
        /// <param name="record">A <see cref="DynamicClippingPlaneChange" /> instance providing additional information about the change.</param>
        /// <param name="worldBoundingBox">A <see cref="AxisAlignedBox3" /> holding the minimum and maximum points of the cube.</param>
        internal void Handle(DynamicClippingPlaneChange record, AxisAlignedBox3 worldBoundingBox) {
            // Modifiers other than these three fall through the switch and are ignored.
            switch (record.Modifier) {
                case DynamicClippingPlaneModifier.INSERT:
                    this.Attach(record.Plane, worldBoundingBox, false);
                    break;

                case DynamicClippingPlaneModifier.REMOVE:
                    this.Detach(record.Plane);
                    break;

                case DynamicClippingPlaneModifier.UPDATE:
                    // Detach must run before Attach because Attach adds to clippingPlaneLookup
                    // with Add, which throws on a key already present.
                    this.Detach(record.Plane);
                    // Passing true keeps an updated plane shown as selected after it is rebuilt.
                    this.Attach(record.Plane, worldBoundingBox, true);
                    break;
            }
        }

        /// <summary>
        /// Handles a <see cref="DynamicClippingPlaneStateChange" />. When the state is inactive the state for the velocity markup and surface will be
        /// set to default. When the state is active the state for the velocity markup and surface will be set to selected.
        /// </summary>
        /// <param name="record">A <see cref="DynamicClippingPlaneStateChange" /> instance providing additional information about the change.</param>
        internal void Handle(DynamicClippingPlaneStateChange record) {
            // Any state other than ACTIVE maps to DEFAULT, so the markup state and the surface
            // flags always agree.
            var state = record.State == DynamicClippingPlaneState.ACTIVE ? MarkupEntityState.SELECTED : MarkupEntityState.DEFAULT;
            var flags = state == MarkupEntityState.SELECTED ? ViewDX.PresentationFlags.SELECTED : ViewDX.PresentationFlags.NONE;
            // The indexer throws KeyNotFoundException if the plane was never attached or was
            // already detached.
            var entry = this.clippingPlaneLookup[record.Plane];
            this.markupsHandler.SetState(state, new[] { entry.Markup });
            this.viewDx.SetObjectsFlags(flags, new List<int> { entry.Surface });
        }

        /// <summary>
        /// This method will be called when the <see cref="ClippingCube" /> will be made visible. If there will be <see cref="DynamicClippingPlane" />'s active in the
        /// <see cref="AnnotationsManager" />, the equivalent velocity markup, surface and clipping plane will be created.
        /// </summary>
        /// <param name="clippingPlanes">An <see cref="IEnumerable" /> of <see cref="DynamicClippingPlane" />'s for which the velocity markup, surface and clipping plane will
        /// be created.</param>
        /// <param name="worldBoundingBox">An <see cref="AxisAlignedBox3" /> defining the bounding box of the geometric model in world space.</param>
        internal void Attach(IEnumerable<DynamicClippingPlane> clippingPlanes, AxisAlignedBox3 worldBoundingBox) {
            foreach (var clippingPlane in clippingPlanes) {
                // Each plane is attached unselected; a plane already in the lookup makes Add throw
                // partway through, leaving earlier planes attached.
                this.Attach(clippingPlane, worldBoundingBox, false);
            }
        }

        /// <summary>
        /// Creates the velocity markup, surface and clippingplane for the specified <see cref="DynamicClippingPlane" />.
        /// </summary>
        /// <param name="clippingPlane">The <see cref="DynamicClippingPlane" /> for which the velocity markup, surface and clipping plane will be created.</param>
        /// <param name="worldBoundingBox">An <see cref="AxisAlignedBox3" /> defining the bounding box of the geometric model in world space.</param>
        /// <param name="selected">Whether the velocity markup and surface are shown as selected.</param>
        internal void Attach(DynamicClippingPlane clippingPlane, AxisAlignedBox3 worldBoundingBox, bool selected) {
            var markupPosition = new PositionVector(clippingPlane.Position.X, clippingPlane.Position.Y, clippingPlane.Position.Z);
            var surfaceCorners = this.CalculateOutLine(clippingPlane.Plane, worldBoundingBox);
            // The normal comes from the computed corners, not from clippingPlane.Plane.Normal, so
            // its sign follows the corner order; three collinear corners give no usable normal.
            var normal = (surfaceCorners[1] - surfaceCorners[0]).UnitCross(surfaceCorners[2] - surfaceCorners[0]);
            var normalList = new List<Tuple<Vector3, UnitVector3>> {
                Tuple.Create(surfaceCorners[0], normal),
                Tuple.Create(surfaceCorners[1], normal),
                Tuple.Create(surfaceCorners[2], normal),
                Tuple.Create(surfaceCorners[3], normal),
            };
            // Two triangles (0,2,3) and (2,0,1) share the edge from corner 0 to corner 2, which
            // together make the quad 0-1-2-3.
            var indices = new List<Tuple<int, int, int>> { Tuple.Create(0, 2, 3), Tuple.Create(2, 0, 1), };
            // Alpha 77 of 255 (about 30 percent) keeps the surface translucent so the model stays
            // visible through it.
            var color = Color.FromArgb(77, Color.White);
            var surfaceId = this.engineDx.InsertDrawableTriMeshes(color, indices, normalList);

            var flags = selected ? ViewDX.PresentationFlags.SELECTED : ViewDX.PresentationFlags.NONE;
            // The surface needs its flags set here too, since
            // Handle(DynamicClippingPlaneStateChange) only runs when the state changes.
            this.viewDx.SetObjectsFlags(flags, new List<int> { surfaceId });

            // The outline goes round in the order 0-3-2-1, the same quad as the triangles.
            var lines = new List<Segment3> {
                new Segment3(surfaceCorners[0], surfaceCorners[3]),
                new Segment3(surfaceCorners[3], surfaceCorners[2]),
                new Segment3(surfaceCorners[2], surfaceCorners[1]),
                new Segment3(surfaceCorners[1], surfaceCorners[0]),
            };

            var markup = new MarkupEntityMultiMaterial(markupPosition);
            markup.AddSegments3(lines);
            var markupState = selected ? MarkupEntityState.SELECTED : MarkupEntityState.DEFAULT;
            this.markupsHandler.InsertMarkups(this.clippingPlaneMarkupType, new[] { markup }, false, Color.White, markupState);

            // This is the plane that actually clips the view, placed at the plane position with
            // the plane normal, apart from the drawn surface and outline.
            int id = this.viewDx.InsertClippingPlane(clippingPlane.Plane.Normal, clippingPlane.Position);

            // store the created objects
            var storageInformation = new ClippingPlaneStorage {
                Id = id,
                Markup = markup,
                Surface = surfaceId
            };

            // The key must not already be present; Detach relies on this entry to remove all three
            // objects.
            this.clippingPlaneLookup.Add(clippingPlane, storageInformation);
        }

        /// <summary>
        /// This method will be called with a specific <see cref="DynamicClippingPlane" /> is removed.
        /// </summary>
        /// <param name="plane">The <see cref="DynamicClippingPlane" /> for which the velocity markup, surface and clipping plane will be removed.</param>
        private void Detach(DynamicClippingPlane plane) {
            var storageInformation = this.clippingPlaneLookup[plane];

            // All three view and engine objects are removed before the entry is dropped, so a
            // throw here leaves the entry in place.
            this.viewDx.RemoveClippingPlane(storageInformation.Id);
            this.markupsHandler.RemoveMarkups(new[] { storageInformation.Markup });
            this.engineDx.RemoveDrawables(new List<int> { storageInformation.Surface });
            this.clippingPlaneLookup.Remove(plane);
        }

        /// <summary>
        /// Will find the four points out of the bounding box of all objects in the model shown.
        /// </summary>
        /// <param name="plane">Hold the normal of a clipping plane.</param>
        /// <param name="boundingBox">Hold the bounding box of model.</param>
        /// <returns>The four points defining a rectangle.</returns>
        private List<Vector3> CalculateOutLine(Plane3 plane, AxisAlignedBox3 boundingBox) {
            // The eight corners of the box; each one is projected onto the plane below.
            var corners = new List<Vector3> {
                new Vector3(boundingBox.MinX, boundingBox.MinY, boundingBox.MinZ),
                new Vector3(boundingBox.MinX, boundingBox.MinY, boundingBox.MaxZ), 
                new Vector3(boundingBox.MinX, boundingBox.MaxY, boundingBox.MaxZ),
                new Vector3(boundingBox.MinX, boundingBox.MaxY, boundingBox.MinZ),
                new Vector3(boundingBox.MaxX, boundingBox.MinY, boundingBox.MinZ),
                new Vector3(boundingBox.MaxX, boundingBox.MinY, boundingBox.MaxZ), 
                new Vector3(boundingBox.MaxX, boundingBox.MaxY, boundingBox.MaxZ),
                new Vector3(boundingBox.MaxX, boundingBox.MaxY, boundingBox.MinZ)
            };

            var farestPoint = new Vector3();
            var farestDist = 0.0;
            // The box centre projected onto the plane is used as the local origin, so the corners
            // become offsets within the plane.
            var origin = DistancePlane3.ShortestSegmentTo(plane, boundingBox.Center).NegativeEnd;

            for (int i = 0; i < corners.Count; i++) {
                // Each corner is replaced by its projection relative to origin; the list is reused
                // to hold these offsets.
                corners[i] = DistancePlane3.ShortestSegmentTo(plane, corners[i]).NegativeEnd - origin;
                var tempDist = corners[i].Length;

                // The strict comparison keeps the first of equally distant corners; if every
                // distance is zero, farestPoint stays the zero vector.
                if (tempDist > farestDist) {
                    farestDist = tempDist;
                    farestPoint = corners[i];
                }
            }

            // Get two points which span the largest surface.
            var startPoint = new Vector3();
            var startDist = 0.0;
            var endPoint = new Vector3();
            var endDist = 0.0;
            var surfaceCorner = new Vector3();
            var surfaceDist = 0.0;
            // widthBase lies in the plane perpendicular to farestPoint, giving a second in-plane
            // axis.
            var widthBase = plane.Normal.Cross(farestPoint);

            foreach (var corner in corners) {
                var tempLengthStart = farestPoint.Dot(corner);
                var tempLengthEnd = widthBase.Dot(corner);

                // startPoint is the corner furthest opposite farestPoint; the default stays zero
                // if no projection is negative.
                if (tempLengthStart < startDist) {
                    startDist = tempLengthStart;
                    startPoint = corner;
                }

                // endPoint and surfaceCorner are the extremes along widthBase, on the positive and
                // negative sides.
                if (tempLengthEnd > endDist) {
                    endDist = tempLengthEnd;
                    endPoint = corner;
                }

                // Both tests use tempLengthEnd against separate running values, so one corner can
                // set endPoint and surfaceCorner only if it is on the matching side.
                if (tempLengthEnd < surfaceDist) {
                    surfaceDist = tempLengthEnd;
                    surfaceCorner = corner;
                }
            }

            // The four points that span the surface.
            var surfaceCorners = new List<Vector3> {
                               origin + farestPoint, 
                               origin + surfaceCorner, 
                               origin + startPoint,
                               origin + endPoint
                           };
            // The corners are returned in the order far, negative width side, opposite, positive
            // width side, which goes round the quad; callers rely on exactly four entries.
            return surfaceCorners;
        }
    
        /// <summary>
        /// Holds information about a <see cref="DynamicClippingPlane" />.
        /// </summary>
        private class ClippingPlaneStorage {
            /// <summary>
            /// Gets or sets the velocity plane markup in the <see cref="ViewDX" />, the outline of the clipping plane.
            /// </summary>
            public MarkupEntityMultiMaterial Markup { get; set; }

            /// <summary>
            /// Gets or sets the <see cref="ViewDX" /> id of the clipping plane that will prevent geometric objects to be painted when a certain treshold from the plane is exceeded.
            /// </summary>
            public int Id { get; set; }

            /// <summary>
            /// Gets or sets the surface of the velocity plane in the <see cref="EngineDX" />.
            /// </summary>
            public int Surface { get; set; }
        }
    }
}
