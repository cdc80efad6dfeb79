using System;
using System.IO;
using System.Collections.Generic;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Provides enumeration of layers in a reference drawing
    /// </summary>
    public class LayerEnumerator : IEnumerator<String>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="referenceFile">Reference File</param>
        public unsafe LayerEnumerator(ReferenceFile referenceFile)
        {
            // The enumerator keeps the reference file so that it can create the cursor here and
            // again in Reset.
            _referenceFile = referenceFile;
            // Eight bytes are reserved for the native cursor object, which createLayerCursor then
            // fills in. If the allocation returns null, the cursor stays null and no native call
            // is made.
            var layerCursor = (ImportSDK.LayerCursor*)Module1.@new(8ul);
            try
            {
                // From here on the enumerator owns the cursor memory. Both
                // ReleaseUnmanagedResources and Reset free it with delete.
                m_pLayerCursor = layerCursor != null ? _referenceFile.createLayerCursor(layerCursor) : null;
            }
            catch
            {
                // If the cursor cannot be created, the raw block would otherwise leak. Nothing
                // else holds a pointer to it yet, so it is freed here before the exception is
                // rethrown.
                Module1.delete((void*)layerCursor);
                throw;
            }
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~LayerEnumerator()
        {
            // The finalizer only frees native memory. Other managed objects may already have been
            // finalized at this point, so they are left alone.
            Dispose(false);
        }

        //===============================================================//
        #region IDisposable Members

        private unsafe void ReleaseUnmanagedResources()
        {
            // The null check makes release safe to repeat: a second Dispose, or the finalizer
            // running after Reset, does nothing.
            if (m_pLayerCursor != null)
            {
                var layerCursor = m_pLayerCursor;

                Module1.AdvanceLayer(layerCursor);
                Module1.delete((void*)layerCursor);
                // The field is cleared so that the same block is never deleted twice.
                m_pLayerCursor = null;
            }
        }

        /// <summary>
        /// This runs only on an explicit Dispose. It drops the managed references as well as the
        /// native cursor.
        /// </summary>
        private void ReleaseAllResources()
        {
            // With the file reference cleared, MoveNext returns false from then on.
            _referenceFile = null;
            _layerName = null;
            ReleaseUnmanagedResources();
        }

        /// <summary>
        /// Standard Dispose pattern
        /// </summary>
        /// <param name="disposing">true if explicitly called</param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseAllResources();
            }
            else
            {
                ReleaseUnmanagedResources();
            }
        }

        /// <summary>
        /// Standard Dispose implementation
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Native memory has already been freed at this point, so the finalizer has nothing
            // left to do.
            GC.SuppressFinalize(this);
        }
        #endregion
        //===============================================================//

        #region IEnumerator Members

        /// <summary>
        /// Move cursor to next layer
        /// </summary>
        /// <returns>True if current item is valid</returns>
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual unsafe bool MoveNext()
        {
            // Once the enumerator has been disposed, it reports an empty sequence instead of
            // touching a cursor that has been freed.
            if (_referenceFile == null)
            {
                return false;
            }

            bool bRetVal = false;
            // The name is cleared first, so Current is null whenever MoveNext returns false.
            _layerName = null;

            if (Module1.IsLayerVisible(m_pLayerCursor))
            {
                char* pLayerName = Module1.GetLayerName(m_pLayerCursor);
                // The native name is copied into a managed string, so Current does not depend on
                // the cursor's buffer.
                _layerName = StringConverter.FromNative(pLayerName);
                bRetVal = true;
            }

            return bRetVal;
        }


        /// <summary>
        /// Gets current layer name.
        /// </summary>
        string IEnumerator<string>.Current
        {
            // The value is null before the first MoveNext, after a false result, and after
            // Dispose.
            get { return _layerName; }
        }

        /// <summary>
        /// Gets current layer name.
        /// </summary>
        public Object Current
        {
            // The non-generic Current returns the same string as the typed Current.
            get { return ((IEnumerator<string>)this).Current; }
        }

        /// <summary>
        /// Reset the cursor as before the first layer.
        /// </summary>
        public virtual unsafe void Reset()
        {
            // Release and recreate Layer cursor
            if (m_pLayerCursor != null)
            {
                // The old cursor is freed before the new one is created, so only one native cursor
                // is ever held.
                var layerCursor = m_pLayerCursor;
                Module1.AdvanceLayer(layerCursor);
                Module1.delete((void*)layerCursor);
                m_pLayerCursor = null;
            }

            // The allocation follows the same rules as in the constructor: 8 bytes, and a null
            // result leaves the cursor null.
            var newLayerCursor = (ImportSDK.LayerCursor*)Module1.@new(8ul);
            try
            {
                m_pLayerCursor = newLayerCursor != null ? _referenceFile.createLayerCursor(newLayerCursor) : null;
            }
            catch
            {
                // On failure the new block is freed. At this point the field is already null, since
                // the old cursor was deleted above.
                Module1.delete((void*)newLayerCursor);
                throw;
            }
        }
        #endregion
        //===============================================================//

        //===============================================================//
        // Data

        private ReferenceFile _referenceFile;
        private String _layerName;

        private unsafe ImportSDK.LayerCursor* m_pLayerCursor; // Cursor
    }
}
