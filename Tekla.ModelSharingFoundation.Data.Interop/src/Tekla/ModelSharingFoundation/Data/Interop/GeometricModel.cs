/*
 * Connects managed model data to the native model and picker behind m_pZKitModel and
 * m_pZKitPicker, converting transforms, cameras, boxes, planes and grid lines into the flat
 * buffers the native calls take. Reference objects are added by id with layer and material
 * settings, then given states and colour presentation. Picking passes a camera written by
 * InteropCamera.ToNative and returns ids, points or hit contexts. AttachGridPlane records each
 * plane's native container and line ids in m_gridPlaneIds and m_gridLineIds; SetGridLineStates
 * reads them back, so a plane must be attached before its line states are set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// A point picked on the model's geometry, with the normal of the picked face when one was hit.
    /// </summary>
    public class PickPoint
    {
        internal PickPoint(Vector3 position, UnitVector3? normal)
        {
            Position = position;
            Normal = normal;
        }

        public Vector3 Position { get; private set; }

        /// <summary>
        /// Null when the pick reported no normal, as GeometryPickPoint does when its second flag is
        /// zero.
        /// </summary>
        public UnitVector3? Normal { get; private set; }
    }

    /// <summary>
    /// Reference objects, their states and colours, picking and grids of the geometric model.
    /// Object ids are those of the reference file the objects were added from.
    /// </summary>
    public partial class GeometricModel
    {
        #region Reference objects

        /// <summary>
        /// Puts the objects of the file into the model, placed by transform, leaving out the given
        /// layers and drawing the given objects with their own material. The rebar geometries of
        /// the objects come back through the out parameter.
        /// </summary>
        public unsafe void SetReferenceObjects(ReferenceFile referenceFile, AffineTransform3 transform, IEnumerable<ReferenceObjectId> referenceObjectIds,
                                               IEnumerable<string> disabledLayers, List<KeyValuePair<ReferenceObjectId, Material>> referenceObjectsWithMaterial,
                                               out IList<Tuple<RebarGeometry, Color>> rebarGeometries)
        {
            // 13 doubles filled by ToNative: the X, Y and Z axes and the origin as four xyz
            // triples, then the scale.
            double* nativeTransform = stackalloc double[13];
            ToNative(transform, nativeTransform);
            // Ids are put into an array so they can be pinned and passed with their count. An
            // empty sequence passes count 0 and a null pointer, since fixed gives null for an
            // empty array.
            int[] ids = referenceObjectIds.Select(id => (int)id).ToArray();
            fixed (int* pIds = ids)
                ZKit.SetModelObjects(m_pZKitModel, referenceFile.ImportDatabase, nativeTransform, ids.Length, pIds);
            // A null list skips this step. Otherwise each name is pinned as UTF-16 characters and
            // passed with enabled set to false.
            if (disabledLayers != null)
            {
                foreach (string layer in disabledLayers)
                    fixed (char* pLayer = layer)
                        ZKit.SetModelLayerEnabled(m_pZKitModel, pLayer, false);
            }
            if (referenceObjectsWithMaterial != null)
            {
                // Each object id gets its own native material built by CreateCustomMaterial from
                // the paired Material.
                foreach (var pair in referenceObjectsWithMaterial)
                    ZKit.SetObjectMaterial(m_pZKitModel, (int)pair.Key, CreateCustomMaterial(pair.Value));
            }
            rebarGeometries = new List<Tuple<RebarGeometry, Color>>();
        }

        public unsafe void ClearReferenceObjects(IEnumerable<ReferenceObjectId> referenceObjectIds)
        {
            int[] ids = referenceObjectIds.Select(id => (int)id).ToArray();
            fixed (int* pIds = ids)
                ZKit.ClearModelObjects(m_pZKitModel, ids.Length, pIds);
        }

        /// <summary>
        /// The box around the objects in the model, or null when it holds none.
        /// </summary>
        public unsafe AxisAlignedBox3? WorldBoundingBox
        {
            get
            {
                // The native call writes min x, y, z into b[0..2] and max x, y, z into b[3..5]. A
                // false return gives null.
                double* b = stackalloc double[6];
                if (!ZKit.GetModelBounds(m_pZKitModel, b))
                    return null;
                return new AxisAlignedBox3(new Vector3(b[0], b[1], b[2]), new Vector3(b[3], b[4], b[5]));
            }
        }

        public unsafe void SetWorldArea(AxisAlignedBox3 worldArea)
        {
            // Same six-value order as GetModelBounds reads: minimum corner first, then maximum
            // corner.
            double* b = stackalloc double[6] { worldArea.MinX, worldArea.MinY, worldArea.MinZ, worldArea.MaxX, worldArea.MaxY, worldArea.MaxZ };
            ZKit.SetModelWorldArea(m_pZKitModel, b);
        }

        public unsafe void SetReferenceObjectStates(IEnumerable<ReferenceObjectId> referenceObjectIds, ReferenceObjectState referenceObjectState)
        {
            // The state is converted once and then applied to each id in turn.
            ForeignObjectState_e state = ReferenceObjectStateConverter.ToNative(referenceObjectState);
            foreach (ReferenceObjectId id in referenceObjectIds)
                ZKit.SetObjectState(m_pZKitModel, (int)id, state);
        }

        /// <summary>
        /// Sets how the surface, edge line and rebar colours of objects in the state are shown.
        /// </summary>
        public unsafe void SetReferenceObjectStatePresentation(ReferenceObjectState referenceObjectState, ColorPresentationSettings colorPresentationSettings)
        {
            ForeignObjectState_e state = ReferenceObjectStateConverter.ToNative(referenceObjectState);
            // The trailing 0, 1 and 2 tell Apply which colour slot to set: surface, edge line and
            // rebar, in that order.
            colorPresentationSettings.SurfaceColor.Apply(m_pZKitModel, state, 0);
            colorPresentationSettings.EdgeLineColor.Apply(m_pZKitModel, state, 1);
            colorPresentationSettings.RebarColor.Apply(m_pZKitModel, state, 2);
        }

        private unsafe ReferenceObjectCustomMaterial_e CreateCustomMaterial(Material material)
        {
            // Both colours are converted into native structs on the stack, and their addresses are
            // passed. Shininess is cast directly to the native enum, and the four flags are passed
            // as they are.
            dz_color_t surfaceColor = Module1.ToNativeColor(material.SurfaceColor);
            dz_color_t edgeLineColor = Module1.ToNativeColor(material.EdgelineColor);
            return Module1.CreateCustomMaterial(m_pZKitModel, &surfaceColor, &edgeLineColor, (dz_materialshininess_t)material.Shininess,
                material.FogEffectEnabled, material.DynamicClippingEnabled, material.LightingEnabled, material.EdgelineForceDrawEnabled);
        }

        private static unsafe void ToNative(AffineTransform3 transform, double* nativeTransform)
        {
            // AxisX, AxisY, AxisZ and Origin go to offsets 0, 3, 6 and 9, so Origin.Y lands at
            // index 10. Scale is written last, at index 12.
            Vector3[] parts = { transform.AxisX, transform.AxisY, transform.AxisZ, transform.Origin };
            for (int i = 0; i < 4; i++)
            {
                nativeTransform[i * 3] = parts[i].X;
                nativeTransform[i * 3 + 1] = parts[i].Y;
                nativeTransform[i * 3 + 2] = parts[i].Z;
            }
            nativeTransform[12] = transform.Scale;
        }

        #endregion

        #region Picking

        /// <summary>
        /// The object under the view position, within tolerance pixels, or null.
        /// </summary>
        public unsafe ReferenceObjectHitTestContext HitTestReferenceObject(Func<ReferenceObjectId, ReferenceObject> getReferenceObject, InteropCamera camera,
                                                                           Vector2 viewPosition, Vector2 viewSize, double tolerance)
        {
            // 14 doubles, laid out as InteropCamera.ToNative writes them.
            double* nativeCamera = stackalloc double[14];
            camera.ToNative(nativeCamera);
            GeometryObjectLib.Vertex2D position = new GeometryObjectLib.Vertex2D { X = viewPosition.X, Y = viewPosition.Y };
            GeometryObjectLib.Vertex2D size = new GeometryObjectLib.Vertex2D { X = viewSize.X, Y = viewSize.Y };
            GeometryObjectLib.Vertex hit;
            ImportSDK.ForeignObjectID_e id = Module1.PickForeignObjectAt(m_pZKitPicker, (Camera_s*)nativeCamera, &position, &size, tolerance, &hit, null, null);
            // An id of 0 counts as no hit, so the callback isn't called. If the callback gives
            // null for a picked id, the method returns null too.
            ReferenceObject referenceObject = id != 0 ? getReferenceObject((ReferenceObjectId)id) : null;
            if (referenceObject == null)
                return null;
            // The context carries the hit point and empty corner and segment arrays.
            return new ReferenceObjectHitTestContext(referenceObject, new PositionVector(hit.X, hit.Y, hit.Z), new ReferenceObjectCorner[0], new Segment3[0]);
        }

        /// <summary>
        /// The point of the geometry under the view position, or null when nothing is there.
        /// </summary>
        public unsafe PickPoint GeometryPickPoint(InteropCamera camera, Vector2 viewPosition, Vector2 viewSize, bool checkLines)
        {
            double* nativeCamera = stackalloc double[14];
            camera.ToNative(nativeCamera);
            // Before the call, values[0..3] hold the view position and size. After it,
            // values[4..6] are read as the point and values[7..9] as the normal. flags[0] tells
            // whether anything was hit and flags[1] whether a normal was given.
            double* values = stackalloc double[10];
            values[0] = viewPosition.X; values[1] = viewPosition.Y; values[2] = viewSize.X; values[3] = viewSize.Y;
            int* flags = stackalloc int[2];
            Module1.PickInCamera(m_pZKitPicker, (Camera_s*)nativeCamera, checkLines, (NativeRuntime.DoubleBuffer*)values, (NativeRuntime.IntBuffer*)flags);
            if (flags[0] == 0)
                return null;
            UnitVector3? normal = null;
            if (flags[1] != 0)
                normal = new UnitVector3(values[7], values[8], values[9]);
            return new PickPoint(new Vector3(values[4], values[5], values[6]), normal);
        }

        /// <summary>
        /// The objects inside the view's volume, cut by the planes, with the geometry picked.
        /// </summary>
        public IEnumerable<KeyValuePair<ReferenceObjectId, EntityGeometry>> GeometryPick(InteropCamera camera, IEnumerable<DynamicClippingPlane> planes)
        {
            // Each picked id is paired with an empty geometry. ToList runs the pick now, not when
            // the caller enumerates.
            return PickObjects(camera, planes, false).Select(id => new KeyValuePair<ReferenceObjectId, EntityGeometry>(id,
                new EntityGeometry(new Segment3[0], new Segment3[0], new Triangle3[0]))).ToList();
        }

        public IEnumerable<ReferenceObjectId> ReferenceObjectPick(InteropCamera camera, IEnumerable<DynamicClippingPlane> planes, bool totallyInside)
        {
            return PickObjects(camera, planes, totallyInside);
        }

        private unsafe List<ReferenceObjectId> PickObjects(InteropCamera camera, IEnumerable<DynamicClippingPlane> planes, bool totallyInside)
        {
            double* nativeCamera = stackalloc double[14];
            camera.ToNative(nativeCamera);
            // Each plane becomes six doubles, position then direction, so the plane count passed
            // is the length divided by 6; two planes give 12 doubles and count 2. A null plane
            // list is treated as empty.
            double[] nativePlanes = (planes ?? Enumerable.Empty<DynamicClippingPlane>())
                .SelectMany(p => new[] { p.Position.X, p.Position.Y, p.Position.Z, p.Direction.X, p.Direction.Y, p.Direction.Z }).ToArray();
            var result = new List<ReferenceObjectId>();
            fixed (double* pPlanes = nativePlanes)
            {
                // The first call, with a null buffer of size 0, gets the count. The second call
                // fills an array of that size, and its returned count limits the copy loop.
                int count = ZKit.PickObjects(m_pZKitPicker, nativeCamera, nativePlanes.Length / 6, pPlanes, totallyInside, null, 0);
                int[] ids = new int[count];
                fixed (int* pIds = ids)
                    count = ZKit.PickObjects(m_pZKitPicker, nativeCamera, nativePlanes.Length / 6, pPlanes, totallyInside, pIds, ids.Length);
                for (int i = 0; i < count; i++)
                    result.Add((ReferenceObjectId)ids[i]);
            }
            return result;
        }

        #endregion

        #region Dynamic clipping planes (creation)

        /// <summary>
        /// Returns the id later calls for the plane use.
        /// </summary>
        public unsafe int CreateDynamicClippingPlane(Vector3 position, UnitVector3 normal)
        {
            // The position and normal are passed as native vertices to ComparePlanePoints on the
            // model's clipping planes. Its int result is returned as the plane id.
            GeometryObjectLib.Vertex nativePosition = new GeometryObjectLib.Vertex { X = position.X, Y = position.Y, Z = position.Z };
            GeometryObjectLib.Vertex nativeNormal = new GeometryObjectLib.Vertex { X = normal.X, Y = normal.Y, Z = normal.Z };
            return Module1.ComparePlanePoints(Module1.GetClippingPlanes(m_pZKitModel), &nativePosition, &nativeNormal);
        }

        public unsafe void UpdateClippingPlane(int dynamicClippingPlaneId, Vector3 position, UnitVector3 normal)
        {
            GeometryObjectLib.Vertex nativePosition = new GeometryObjectLib.Vertex { X = position.X, Y = position.Y, Z = position.Z };
            GeometryObjectLib.Vertex nativeNormal = new GeometryObjectLib.Vertex { X = normal.X, Y = normal.Y, Z = normal.Z };
            // The plane is named by the id CreateDynamicClippingPlane returned and gets the new
            // position and normal as native vertices.
            Module1.SetClippingPlaneEdge(Module1.GetClippingPlanes(m_pZKitModel), dynamicClippingPlaneId, &nativePosition, &nativeNormal);
        }

        #endregion

        #region GridPlanes (attach and states)

        /// <summary>
        /// Each segment line of the plane becomes a native grid line with its two marks.
        /// </summary>
        public unsafe void AttachGridPlane(GridPlane gridPlane)
        {
            // A new native grid line container is made in the model's world and attached to its
            // scene and scene context before any lines are added.
            gll_gridlinecontainer_t gridlinecontainer = Module1.gll_creategridlinecontainer(Module1.GetModelWorld(m_pZKitModel), default(BitmapFontCharset_t));
            Module1.gll_attachscenecontext(gridlinecontainer, Module1.GetModelScene(m_pZKitModel), Module1.GetModelSceneContext(m_pZKitModel));
            var gridLineIds = new Dictionary<GridLine, int>();
            foreach (GridLine gridLine in gridPlane.GridLines)
            {
                // Grid lines that aren't GridLineSegment get no native line and no id, so
                // SetGridLineStates passes over them.
                GridLineSegment gridLineSegment = gridLine as GridLineSegment;
                if (gridLineSegment == null)
                    continue;
                Vector3 start = gridLineSegment.Segment.NegativeEnd, end = gridLineSegment.Segment.PositiveEnd;
                dz_vector_t nativeStart = new dz_vector_t { x = start.X, y = start.Y, z = start.Z };
                dz_vector_t nativeEnd = new dz_vector_t { x = end.X, y = end.Y, z = end.Z };
                GridLineMark startMark = gridLineSegment.StartMark, endMark = gridLineSegment.EndMark;
                // Null labels are passed as empty strings, so neither pinned pointer is null. Both
                // stay pinned for the whole native add.
                fixed (char* pStartLabel = startMark.Label ?? string.Empty, pEndLabel = endMark.Label ?? string.Empty)
                {
                    // The native id is kept by GridLine. If the same line appears twice, the later
                    // id replaces the earlier one.
                    gridLineIds[gridLine] = (int)Module1.gll_addgridlineW(gridlinecontainer,
                        &nativeStart, pStartLabel, startMark.OffsetX, startMark.OffsetY, startMark.IsAdjusted ? 1u : 0u,
                        &nativeEnd, pEndLabel, endMark.OffsetX, endMark.OffsetY, endMark.IsAdjusted ? 1u : 0u);
                }
            }
            // The container handle is stored as an int for the plane. Attaching the same plane
            // again overwrites both of its entries.
            m_gridPlaneIds[gridPlane] = (int)gridlinecontainer;
            m_gridLineIds[gridPlane] = gridLineIds;
        }

        public void SetGridLineStates(GridPlane gridPlane, IDictionary<GridLine, GridLineState> gridLineStates)
        {
            // The container and line ids are read from the entries AttachGridPlane stored for this
            // plane.
            gll_gridlinecontainer_t gridlinecontainer = (gll_gridlinecontainer_t)m_gridPlaneIds[gridPlane];
            Dictionary<GridLine, int> gridLineIds = m_gridLineIds[gridPlane];
            foreach (var pair in gridLineStates)
            {
                int gridLineId;
                // States for lines with no recorded id are skipped. The state value is cast
                // directly to the native state type.
                if (gridLineIds.TryGetValue(pair.Key, out gridLineId))
                    Module1.gll_setgridlinestate(gridlinecontainer, (gll_gridline_t)gridLineId, (gll_gridlinestate_t)pair.Value);
            }
        }

        #endregion
    }
}
