/*
 * Reads drawable records one at a time from a native cursor that the enumerator allocates and
 * owns, turning each into a managed DrawableInformation. The constructor and Reset build a fresh
 * cursor through CreateCursor. MoveNext queries that cursor for id, geometry kind, colour, face
 * side and layer name and stores the result as the current item. ReleaseNativeObjects frees the
 * cursor on Reset and Dispose. The cursor pointer and the current item are the state these methods
 * share.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.ExceptionServices;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Walks the drawables of a reference file through a native drawable cursor, giving each one's
    /// object, geometry kind, colour, face sides and layer. It owns the cursor and releases it on
    /// Dispose.
    /// </summary>
    public class DrawableInformationEnumerator : IEnumerator<DrawableInformation>
    {
        /// <summary>
        /// Source of the cursor and of object lookups by id. Dispose sets it to null, after which
        /// MoveNext returns false; Reset also reads it to make the new cursor.
        /// </summary>
        private ReferenceFile _referenceFile;
        private DrawableInformation _drawableInformation;
        /// <summary>
        /// Native cursor owned by this enumerator. It is null when creation gave nothing or after
        /// release, and each method that uses it checks for null first.
        /// </summary>
        private unsafe ImportSDK.DrawableCursor* m_pDrawableCursor;

        public DrawableInformationEnumerator(ReferenceFile referenceFile)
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
            // finally block frees the raw memory; on success the memory belongs to
            // m_pDrawableCursor.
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
            // Setting the field to null after delete means a second call, such as Dispose after
            // Dispose, does nothing.
            if (m_pDrawableCursor != null)
            {
                Module1.AdvanceDrawable(m_pDrawableCursor);
                Module1.delete(m_pDrawableCursor);
                m_pDrawableCursor = null;
            }
        }

        public DrawableInformation CurrentGeneric
        {
            get { return _drawableInformation; }
        }

        public unsafe virtual bool MoveNext()
        {
            // Current is cleared first, so after a false return it reads null rather than the
            // previous drawable.
            _drawableInformation = null;
            if (_referenceFile == null || m_pDrawableCursor == null || !Module1.IsDrawableVisible(m_pDrawableCursor))
                return false;
            // Whatever TryGetReferenceObjectById returns for the cursor's id is stored as the
            // object. The native colour is read as a packed ARGB int, so 0xFF0000FF gives opaque
            // blue.
            _drawableInformation = new DrawableInformation(
                _referenceFile.TryGetReferenceObjectById((ReferenceObjectId)Module1.GetDrawableId(m_pDrawableCursor)),
                (DrawableGeometryType)Module1.GetDrawableGeoType(m_pDrawableCursor),
                Color.FromArgb((int)Module1.GetDrawableColor(m_pDrawableCursor)),
                (FaceSideBinding)Module1.GetDrawableFaceSide(m_pDrawableCursor),
                StringConverter.FromNative(Module1.GetDrawableLayerName(m_pDrawableCursor)));
            return true;
        }

        DrawableInformation IEnumerator<DrawableInformation>.Current
        {
            get { return _drawableInformation; }
        }

        public object Current
        {
            get { return _drawableInformation; }
        }

        public virtual void Reset()
        {
            // Frees the current cursor before making a new one from the same file, so enumeration
            // starts over. It relies on _referenceFile, which Dispose sets to null.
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
                _drawableInformation = null;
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
