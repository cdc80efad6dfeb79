using System;
using System.Drawing;
using System.Linq;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.Common.Geometry.Shapes;
using Tekla.Common.Geometry.Shapes.Tools;
using Tekla.Common.Geometry.Topology;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    /// <summary>
    /// Collection for RebarGeometries.
    /// Also contains the colors for them.
    /// </summary>
    internal class RebarGeometries
    {
        /// <summary>
        /// Get the colors for the stored RebarGeometries.
        /// </summary>
        public IDictionary<RebarGeometry, Color> EntityColors
        {
            get
            {
                // Returns the live dictionary, not a copy, so changes made through it alter the
                // stored colours. The bounding spheres are not rebuilt when that happens.
                return rebarColors;
            }
        }

        /// <summary>
        /// Get all the <see cref="RebarGeometry"/> that belong to requested <see cref="ReferenceFile"/>.
        /// </summary>
        /// <param name="referenceFile"></param>
        /// <returns></returns>
        public IDictionary<RebarGeometry, Color> Get(ReferenceFile referenceFile)
        {
            // Throws KeyNotFoundException when no bars were ever added for this file; a file whose
            // bars were all removed still has an entry and returns an empty dictionary.
            HashSet<RebarGeometry> toGet = rebarGeometries[referenceFile];

            // Builds a new dictionary, so callers can change the result without touching the
            // stored colours.
            return rebarColors
                .Where(kvp => toGet.Contains(kvp.Key))
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        /// <summary>
        /// Add the requested <see cref="RebarGeometry"/> provided with their colors to be managed.
        /// </summary>
        /// <param name="referenceFile"></param>
        /// <param name="rebarGeometriesWithColor"></param>
        public void AddRange(ReferenceFile referenceFile, IEnumerable<Tuple<RebarGeometry, Color>> rebarGeometriesWithColor)
        {
            if (!rebarGeometries.ContainsKey(referenceFile))
            {
                rebarGeometries.Add(referenceFile, new HashSet<RebarGeometry>());
            }

            foreach (var x in rebarGeometriesWithColor)
            {
                // HashSet.Add returns false for a bar already held under this file, so a duplicate
                // keeps its first colour. A bar already held under another file passes this check,
                // and Dictionary.Add then throws ArgumentException.
                if (rebarGeometries[referenceFile].Add(x.Item1))
                {
                    rebarColors.Add(x.Item1, x.Item2);
                }
            }

            // Rebuilds the spheres of every stored bar, not only the new ones, so each call costs
            // time in proportion to the total bar count.
            UpdateBoundingSpheres();
        }

        /// <summary>
        /// Remove <see cref="RebarGeometry"/>s that are sub-objects of <see cref="ReferenceObject"/>s.
        /// </summary>
        /// <param name="referenceObjects"></param>
        public void Remove(IEnumerable<ReferenceObject> referenceObjects)
        {
            HashSet<ReferenceObject> toRemove = new HashSet<ReferenceObject>(referenceObjects);
            foreach (KeyValuePair<ReferenceFile, HashSet<RebarGeometry>> kvp in rebarGeometries)
            {
                IEnumerable<RebarGeometry> iResult = kvp.Value.Where(value => toRemove.Contains(value.ReferenceObject));
                // The bars are materialised before ExceptWith because changing the set while the
                // lazy Where still enumerates it would throw InvalidOperationException.
                IList<RebarGeometry> result = iResult as IList<RebarGeometry> ?? iResult.ToList();

                kvp.Value.ExceptWith(result);
                foreach (RebarGeometry item in result)
                {
                    rebarColors.Remove(item);
                    // Once an object's bars are removed from one file, that object is no longer
                    // matched in the files visited after it.
                    toRemove.Remove(item.ReferenceObject);
                }
            }

            // Rebuilding also drops the spheres of removed bars, so the sphere lookups in the hit
            // tests only ever see stored bars.
            UpdateBoundingSpheres();
        }

        /// <summary>
        /// Hit test on <see cref="RebarGeometry"/> using request <see cref="ViewProjection"/>,
        /// <see cref="ReferenceObjectDynamicStates"/> and the mouse screen position (<paramref name="viewPosition"/>).
        /// </summary>
        /// <param name="referenceObjectDynamicStates"></param>
        /// <param name="dynamicClippingPlanes"></param>
        /// <param name="viewProjection"></param>
        /// <param name="viewPosition"></param>
        /// <param name="distanceLimitInPixels"></param>
        /// <returns></returns>
        public IEnumerable<RebarGeometry> HitTestRebarGeometries(
            ReferenceObjectDynamicStates referenceObjectDynamicStates,
            DynamicClippingPlanes dynamicClippingPlanes,
            ViewProjection viewProjection,
            Vector2 viewPosition,
            double distanceLimitInPixels)
        {
            IList<Plane3> staticPlanes = viewProjection.CreateClippingPlanes(viewPosition, distanceLimitInPixels);
            List<Plane3> dynamicPlanes = new List<Plane3>(dynamicClippingPlanes.Count());
            foreach (DynamicClippingPlane dynamicClippingPlane in dynamicClippingPlanes)
            {
                Plane3 dynamicPlane = new Plane3(dynamicClippingPlane.Direction, dynamicClippingPlane.Position);
                staticPlanes.Add(dynamicPlane);
                dynamicPlanes.Add(dynamicPlane);
            }

            // Only the user clipping planes go into the clipper. The pick-region planes from
            // CreateClippingPlanes are not used to clip edges.
            Clipper clipper = new Clipper(dynamicPlanes);

            List<Tuple<double, RebarGeometry>> resultSet = new List<Tuple<double, RebarGeometry>>();           
            Ray3 cameraToMouseRay = viewProjection.PointAsRay(viewPosition);

            foreach (RebarGeometry rebarGeometry in rebarGeometries.SelectMany(kvp => kvp.Value))
            {
                switch (referenceObjectDynamicStates.GetReferenceObjectState(rebarGeometry.ReferenceObject))
                {
                    case ReferenceObjectState.Hidden:
                    case ReferenceObjectState.Ghost:
                        // Hidden and ghost objects can never be hit.
                        continue;
                }

                // Clip and cull using bounding sphere
                if (clipper.IsCulled(rebarBoundingSpheres[rebarGeometry]) || !HitTestBoundingSphere(viewProjection, rebarGeometry, viewPosition, distanceLimitInPixels))
                {
                    continue;
                }
               
                // Sentinel distance. It is kept when every edge is clipped away, so such a bar is
                // rejected unless the pixel limit is at least this large.
                Double candidateDistance = 100000000.0;              

                foreach (IEdge3 rebarEdge in rebarGeometry.RebarWire.Edges)
                {
                    Segment3 shortestSegment;
                    if (TryGetShortestSegment(clipper, rebarEdge, cameraToMouseRay, out shortestSegment))
                    {
                        // Shorten the segment by the rebar radius
                        Segment3 reducedBySegment = ReduceByRadius(shortestSegment, rebarGeometry.Diameter / 2);

                        Segment2? projectedShortest = viewProjection.WorldToView(reducedBySegment);

                        if (projectedShortest.HasValue)
                        {
                            // Extent is half the segment length, so doubling it gives the full
                            // on-screen gap. For example, an extent of 3 px is a 6 px gap.
                            candidateDistance = Math.Min(candidateDistance, projectedShortest.Value.Extent * 2.0);
                        }
                        else
                        {
                            // When the segment cannot be projected, the bar counts as touching the
                            // cursor.
                            candidateDistance = 0;
                        }
                    }
                }

                if (candidateDistance <= distanceLimitInPixels)
                {
                    resultSet.Add(new Tuple<double, RebarGeometry>(candidateDistance, rebarGeometry));
                }
            }

            // Nearest bar first. OrderBy is stable, so bars at equal distance keep their storage
            // order.
            return resultSet.OrderBy(x => x.Item1).Select(item => item.Item2).ToList();
        }

        /// <summary>
        /// Reference object pick using frustum from <paramref name="planes"/>
        /// and <see cref="ReferenceObjectDynamicStates"/>.
        /// </summary>
        /// <param name="referenceObjectDynamicStates"></param>
        /// <param name="totallyInside"></param>
        /// <param name="planes"></param>
        /// <returns></returns>
        public IEnumerable<ReferenceObject> ReferenceObjectPick(
            ReferenceObjectDynamicStates referenceObjectDynamicStates,
            bool totallyInside,
            ICollection<Plane3> planes)
        {
            HashSet<ReferenceObject> resultSet = new HashSet<ReferenceObject>();
            foreach (RebarGeometry item in rebarGeometries.SelectMany(kvp => kvp.Value))
            {
                switch (referenceObjectDynamicStates.GetReferenceObjectState(item.ReferenceObject))
                {
                    case ReferenceObjectState.Hidden:
                    case ReferenceObjectState.Ghost:
                        continue;
                }

                // One qualifying bar is enough to pick its object, so further bars of an already
                // picked object are skipped before the costly tests.
                if (resultSet.Contains(item.ReferenceObject))
                {
                    continue;
                }

                // The sphere test runs first to avoid faceting a bar that is certainly outside.
                if (IsCulledByBoundingSphere(rebarBoundingSpheres[item], totallyInside, planes))
                {
                    continue;
                }

                if (IsCulledByPlanes(item, totallyInside, planes))
                {
                    continue;
                }

                resultSet.Add(item.ReferenceObject);
            }

            return resultSet;
        }

        /// <summary>
        /// Check if <paramref name="sphere"/> is culled by surrounding <paramref name="planes"/>.
        /// </summary>
        /// <param name="sphere"></param>
        /// <param name="totallyInside"></param>
        /// <param name="planes"></param>
        /// <returns></returns>
        private static bool IsCulledByBoundingSphere(Sphere3 sphere, bool totallyInside, IEnumerable<Plane3> planes)
        {
            Double radius = sphere.Radius;
            if (planes != null)
            {
                foreach (var plane in planes)
                {
                    // The sphere is outside when its centre lies further than its radius on the
                    // positive side of any plane. The positive side is therefore the outside of
                    // the volume. A null plane collection culls nothing.
                    if (plane.Normal.Dot(sphere.Center) - plane.Constant > radius)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Check if <paramref name="rebarGeometry"/> is culled by surrounding <paramref name="planes"/>.
        /// This also depends on <paramref name="totallyInside"/> is set.
        /// </summary>
        /// <param name="rebarGeometry"></param>
        /// <param name="totallyInside"></param>
        /// <param name="planes"></param>
        /// <returns></returns>
        private static bool IsCulledByPlanes(RebarGeometry rebarGeometry, bool totallyInside, ICollection<Plane3> planes)
        {
            // Facets the swept bar with a 60 degree angle step and a 0.01 tolerance. A bar that
            // cannot be faceted is never picked.
            FacetedBRep facetedBRep = new SweptDiskSolid(rebarGeometry.RebarWire, rebarGeometry.Diameter / 2).ConvertToFacetedBRep(Angle.FromDegrees(60), 0.01);
            if (facetedBRep == null)
            {
                return true;
            }

            Clipper clipper = new Clipper(planes);

            if (totallyInside)
            {
                // Totally-inside mode: a single vertex outside excludes the bar.
                return IsCulledByAnyPlane(clipper, facetedBRep);
            }
            else
            {
                // Crossing mode: the bar is picked when any facet edge keeps a piece inside the
                // volume.
                return !IsPartiallyInsidePlanes(clipper, facetedBRep);
            }
        }

        /// <summary>
        /// Check if anything is culled by <paramref name="clipper"/>.
        /// </summary>
        /// <param name="clipper"></param>
        /// <param name="facetedBRep"></param>
        /// <returns></returns>
        private static bool IsCulledByAnyPlane(Clipper clipper, FacetedBRep facetedBRep)
        {
            foreach (Vector3 vertice in facetedBRep.Vertices)
            {
                if (clipper.IsCulled(vertice))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check whether any face edge of <paramref name="facetedBRep"/> lies at least partially
        /// inside the volume of <paramref name="clipper"/>.
        /// </summary>
        /// <param name="clipper"></param>
        /// <param name="facetedBRep"></param>
        /// <returns></returns>
        private static bool IsPartiallyInsidePlanes(Clipper clipper, FacetedBRep facetedBRep)
        {           
            foreach (FacetedBRepFace face in facetedBRep.Faces)
            {
                // Loop vertexes.
                Int32 faceVerticeCount = face.Vertices.Count;
                for (Int32 v1 = 0; v1 < faceVerticeCount; v1++)
                {
                    // Next vertice. If at end, then v2 is first vertice.
                    Int32 v2 = (v1 + 1) % faceVerticeCount;
                    Vector3 xyz1 = facetedBRep.Vertices[face.VerticeIndexes[v1]];
                    Vector3 xyz2 = facetedBRep.Vertices[face.VerticeIndexes[v2]];

                    // Both vertexes outside reject everything else.
                    if (clipper.ClipSegment(ref xyz1, ref xyz2))
                    {
                        // A clipped piece with a squared length of 1e-5 or less, about 0.003 long,
                        // counts as only touching the volume and is ignored.
                        if ((xyz1 - xyz2).SquaredLength > 1e-5)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Substracts <paramref name="radius"/> from <paramref name="segment"/>.
        /// </summary>
        /// <param name="segment"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        private static Segment3 ReduceByRadius(Segment3 segment, double radius)
        {
            // Extent * 2 is the segment length. For a length of 10 and a radius of 3, the end near
            // the bar moves back by 3 and leaves 7. A segment no longer than the radius collapses
            // to zero length, meaning the ray passes through the bar.
            if (segment.Extent * 2 > radius)
            {
                return new Segment3(segment.NegativeEnd, segment.PositiveEnd - segment.Direction * radius);
            }

            return new Segment3(segment.Origin, segment.Direction, 0);
        }

        /// <summary>
        /// Try to find the shortest segment from the Tekla.Common.Geometry.Topology.IEdge3 <paramref name="edge"/>
        /// and place it to <paramref name="shortestSegment"/>. Takes into account if the segments are clipped by
        /// <paramref name="clipper"/>.
        /// </summary>
        /// <param name="clipper"></param>
        /// <param name="edge"></param>
        /// <param name="cameraToMouseRay"></param>
        /// <param name="shortestSegment"></param>
        /// <returns>true if a segment was found; false if the edge was clipped away.</returns>
        private static bool TryGetShortestSegment(Clipper clipper, IEdge3 edge, Ray3 cameraToMouseRay, out Segment3 shortestSegment)
        {
            EdgeLineSegment3 edgeLineSegment3 = edge as EdgeLineSegment3;
            if (edgeLineSegment3 != null)
            {
                Vector3 xyz1 = edgeLineSegment3.Segment.NegativeEnd;
                Vector3 xyz2 = edgeLineSegment3.Segment.PositiveEnd;

                // The clipped endpoints are used, so distance is measured only to the visible part
                // of the edge.
                if (clipper.ClipSegment(ref xyz1, ref xyz2))
                {
                    // Find the shortest segment between line segment and mouse ray.
                    shortestSegment = DistanceRay3.ShortestSegmentTo(cameraToMouseRay, new Segment3(xyz1, xyz2));
                    return true;
                }
            }

            EdgeArc3 edgeArc3 = edge as EdgeArc3;
            if (edgeArc3 != null)
            {
                // The arc is kept when either endpoint is visible, and the distance is taken to
                // the whole arc, clipped part included.
                if (!clipper.IsCulled(edgeArc3.StartPoint) || !clipper.IsCulled(edgeArc3.EndPoint))
                {
                    // Find the shortest segment between arc and mouse ray.
                    shortestSegment = DistanceRay3.ShortestSegmentTo(cameraToMouseRay, edgeArc3.Arc);
                    return true;
                }
            }

            // Everything clipped away.
            shortestSegment = new Segment3(-Vector3.MaxValue, Vector3.MaxValue);
            return false;
        }

        /// <summary>
        /// Calculate the shortest segment towards <paramref name="boundingSphere"/> from <paramref name="cameraToMouseRay"/>.
        /// </summary>
        /// <param name="cameraToMouseRay"></param>
        /// <param name="boundingSphere"></param>
        /// <returns></returns>
        private Segment3 HitTestBoundingSphere(Ray3 cameraToMouseRay, Sphere3 boundingSphere)
        {
            // Find the shortest segment between sphere and mouse ray.
            Segment3 shortestSegment = DistanceRay3.ShortestSegmentTo(cameraToMouseRay, boundingSphere.Center);

            // Same shortening as ReduceByRadius, but by the sphere radius, so the gap is measured
            // to the sphere surface.
            if (shortestSegment.Extent * 2 > boundingSphere.Radius)
            {
                return new Segment3(shortestSegment.NegativeEnd, shortestSegment.PositiveEnd - shortestSegment.Direction * boundingSphere.Radius);
            }

            // The zero-length segment sits at the ray end of the shortest segment.
            return new Segment3(shortestSegment.NegativeEnd, shortestSegment.Direction, 0);
        }

        /// <summary>
        /// Calculate the shortest <see cref="Segment3"/> between the bounding sphere of <paramref name="rebarGeometry"/> and the mouse ray on
        /// <paramref name="viewPosition"/> in world space and then project it to screen space.
        /// Check if the distance of the <see cref="Segment2"/> is not more than <paramref name="distanceLimitInPixels"/>.
        /// </summary>
        /// <param name="viewProjection"></param>
        /// <param name="rebarGeometry"></param>
        /// <param name="viewPosition"></param>
        /// <param name="distanceLimitInPixels"></param>
        /// <returns></returns>
        private bool HitTestBoundingSphere(ViewProjection viewProjection, RebarGeometry rebarGeometry, Vector2 viewPosition, Double distanceLimitInPixels)
        {
            // The ray is rebuilt for every bar, although it depends only on the view and the
            // cursor position.
            Ray3 cameraToMouseRay = viewProjection.PointAsRay(viewPosition);
            Sphere3 boundingSphere = rebarBoundingSpheres[rebarGeometry];
            Segment3 shortestSegment = HitTestBoundingSphere(cameraToMouseRay, boundingSphere);

            Nullable<Segment2> projectedShortestSegment = viewProjection.WorldToView(shortestSegment);
            if (projectedShortestSegment.HasValue)
            {
                return projectedShortestSegment.Value.Extent * 2 <= distanceLimitInPixels;
            }

            // A segment that cannot be projected does not reject the bar. The exact edge test
            // decides instead.
            return true;
        }

        /// <summary>
        /// Update (re-build) <see cref="Sphere3"/>s for calculating the bounding spheres. Use <see cref="rebarBoundingSpheres"/>.
        /// </summary>
        private void UpdateBoundingSpheres()
        {
            rebarBoundingSpheres.Clear();

            foreach (RebarGeometry rebarGeometry in rebarGeometries.SelectMany(kvp => kvp.Value))
            {
                AxisAlignedBox3 boudingBox = rebarGeometry.BoudingBox;
                // The radius is the length of the box's Extents vector, taken from the box centre.
                rebarBoundingSpheres.Add(rebarGeometry, new Sphere3(boudingBox.Center, boudingBox.Extents.Length));
            }
        }

        /// <summary>
        /// Dictionary containing <see cref="Sphere3"/>s that are used for calculating
        /// the fast bounding spheres.
        /// </summary>
        private readonly Dictionary<RebarGeometry, Sphere3> rebarBoundingSpheres = new Dictionary<RebarGeometry, Sphere3>();

        /// <summary>
        /// Dictionary containing the <see cref="RebarGeometry"/>s of each <see cref="ReferenceFile"/>.
        /// </summary>
        private readonly Dictionary<ReferenceFile, HashSet<RebarGeometry>> rebarGeometries = new Dictionary<ReferenceFile, HashSet<RebarGeometry>>();

        /// <summary>
        /// Dictionary containing colors for <see cref="RebarGeometry"/>.
        /// </summary>
        private Dictionary<RebarGeometry, System.Drawing.Color> rebarColors = new Dictionary<RebarGeometry, System.Drawing.Color>();
    }
}
