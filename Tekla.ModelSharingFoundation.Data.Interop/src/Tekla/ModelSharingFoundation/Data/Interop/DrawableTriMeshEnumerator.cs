/*
 * Reads triangle meshes from a native drawable cursor that the enumerator allocates and owns,
 * copying each mesh's vertices and index triples into managed lists inside a DrawableTriMesh.
 * Construction and Reset build the cursor through CreateCursor. MoveNext loops while
 * IsDrawableVisible holds for the cursor, passes over drawables whose geometry type is not
 * eGT_TRIMESH, and returns at the first mesh it builds. ReleaseNativeObjects frees the cursor on
 * Reset and Dispose. The cursor and the current mesh are the state these methods share.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;
using Tekla.Common.Geometry;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Walks the triangle meshes of a reference file through a native drawable cursor; drawables of
    /// other kinds are skipped. It owns the cursor and releases it on Dispose.
    /// </summary>
    public class DrawableTriMeshEnumerator : IEnumerator<DrawableTriMesh>
    {
        /// <summary>
        /// Source of the cursor and of object lookups by id. Dispose sets it to null, after which
        /// MoveNext returns false.
        /// </summary>
        private ReferenceFile _referenceFile;
        private DrawableTriMesh _triMesh;
        /// <summary>
        /// Native cursor owned by this enumerator. It is null when creation gave nothing or after
        /// release, and it is checked before native calls in MoveNext and ReleaseNativeObjects.
        /// </summary>
        private unsafe ImportSDK.DrawableCursor* m_pDrawableCursor;

        public DrawableTriMeshEnumerator(ReferenceFile referenceFile)
        {
            _referenceFile = referenceFile;
            CreateCursor();
        }

        private unsafe void CreateCursor()
        {
            // Allocates 8 bytes of native memory for the cursor. If the allocation gives null, the
            // cursor field becomes null and MoveNext returns false.
            ImportSDK.DrawableCursor* pNewCursor = (ImportSDK.DrawableCursor*)Module1.@new(8ul);
            // created turns true only after createDrawableCursor returns. If that call throws, the
            // finally block frees the raw memory instead of leaving it unowned.
            bool created = false;
            try
            {
                m_pDrawableCursor = pNewCursor != null ? _referenceFile.createDrawableCursor(pNewCursor) : null;
                created = true;
            }
            finally
            {
                if (!created)
                    Module1.delete(pNewCursor);
            }
        }

        private unsafe void ReleaseNativeObjects()
        {
            // Nulling the field after delete means repeated Dispose or Reset calls free the memory
            // once.
            if (m_pDrawableCursor != null)
            {
                Module1.AdvanceDrawable(m_pDrawableCursor);
                Module1.delete(m_pDrawableCursor);
                m_pDrawableCursor = null;
            }
        }

        /// <summary>
        /// The mesh is copied out of the cursor, so Current stays valid after the next step.
        /// </summary>
        public unsafe virtual bool MoveNext()
        {
            // Cleared first so that a false return leaves Current null.
            _triMesh = null;
            if (_referenceFile == null || m_pDrawableCursor == null)
                return false;
            // The condition is read again from the cursor on each pass. A drawable of another
            // geometry type goes straight back to this check without building anything.
            while (Module1.IsDrawableVisible(m_pDrawableCursor))
            {
                if (Module1.GetDrawableGeoType(m_pDrawableCursor) != ImportCommon.GeoType_t.eGT_TRIMESH)
                    continue;
                int vertexCount, triangleCount;
                double* vertices;
                int* indices;
                // The native call fills both counts and two pointers: a flat array of 3 doubles
                // per vertex and 3 ints per triangle. With vertexCount 4 there are 12 doubles, and
                // vertex 2 is read from vertices[6], [7] and [8].
                Module1.GetDrawableMesh(m_pDrawableCursor, &vertexCount, &vertices, &triangleCount, &indices);
                // Both lists are sized from the native counts, and the values are copied out while
                // the cursor still points at this drawable.
                var meshVertices = new List<Vector3>(vertexCount);
                for (int i = 0; i < vertexCount; i++)
                    meshVertices.Add(new Vector3(vertices[i * 3], vertices[i * 3 + 1], vertices[i * 3 + 2]));
                var triangles = new List<DrawableTriMesh.Triangle>(triangleCount);
                // Triangle i takes indices[3i] to indices[3i+2], so triangle 1 reads indices[3],
                // [4] and [5]. These are positions in meshVertices.
                for (int i = 0; i < triangleCount; i++)
                    triangles.Add(new DrawableTriMesh.Triangle(indices[i * 3], indices[i * 3 + 1], indices[i * 3 + 2]));
                // The object comes from the file's id lookup. The material holds only the colour,
                // and DrawableMaterial compares ARGB values, so meshes of the same colour count as
                // equal materials.
                _triMesh = new DrawableTriMesh(
                    _referenceFile.TryGetReferenceObjectById((ReferenceObjectId)Module1.GetDrawableId(m_pDrawableCursor)),
                    meshVertices, triangles,
                    new DrawableTriMesh.DrawableMaterial(Color.FromArgb((int)Module1.GetDrawableColor(m_pDrawableCursor))));
                return true;
            }
            return false;
        }

        DrawableTriMesh IEnumerator<DrawableTriMesh>.Current
        {
            get { return _triMesh; }
        }

        public object Current
        {
            get { return _triMesh; }
        }

        public virtual void Reset()
        {
            // Frees the current cursor before making a new one from the same file, so the walk
            // starts again.
            ReleaseNativeObjects();
            CreateCursor();
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Managed references are dropped only on the Dispose() path. The native cursor is
            // released on every call.
            if (disposing)
            {
                _referenceFile = null;
                _triMesh = null;
            }
            ReleaseNativeObjects();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
