/*
 * Owns one native symbol library attached to a world, scene and scene context given by integer
 * ids. Each public method other than Dispose forwards straight to a Module1 function together with
 * the held pointer. The methods only convert arguments, such as colour channels to unsigned
 * values, a vector to dz_vector_t or a locked bitmap to a byte pointer, and they return the native
 * result unchanged. Dispose and the finalizer both end in ReleaseSymbolLibrary, which clears and
 * frees the library and nulls the pointer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Tekla.Common.Geometry;
using Tekla.Common.Geometry.Topology;
using Tekla.Common.Geometry.Primitives;
using Tekla.ModelSharingFoundation.Data.Primitives;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    public class SymbolLibrary2D : IDisposable
    {
        unsafe ZKitSymbolLibrary2D* m_pZKitSymbolLibrary2D;

        unsafe internal SymbolLibrary2D(Int32 worldId, Int32 sceneId, Int32 sceneContextId)
        {
            // An 80-byte raw block is built in place by AttachSymbolLibrary. If that call throws,
            // the block is deleted and the exception propagates, and if the allocation gave null,
            // the pointer stays null.
            ZKitSymbolLibrary2D* memory = (ZKitSymbolLibrary2D*)Module1.@new(80ul);
            ZKitSymbolLibrary2D* pZKitSymbolLibrary2D;
            bool constructed = false;
            try
            {
                if (memory != null)
                    pZKitSymbolLibrary2D = Module1.AttachSymbolLibrary(memory, (dz_world_t)worldId, (dz_scene_t)sceneId, (dz_scenecontext_t)sceneContextId);
                else
                    pZKitSymbolLibrary2D = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Module1.delete(memory);
            }
            // The field is set only after construction succeeded, so a failed attach never leaves
            // a pointer to freed memory.
            m_pZKitSymbolLibrary2D = pZKitSymbolLibrary2D;
        }

        ~SymbolLibrary2D()
        {
            Dispose(false);
        }

        void DisposeSymbolLibrary()
        {
            ReleaseSymbolLibrary();
        }

        unsafe void ReleaseSymbolLibrary()
        {
            ZKitSymbolLibrary2D* pZKitSymbolLibrary2D = m_pZKitSymbolLibrary2D;
            // After the first release the pointer is null, so a second Dispose or a later
            // finalizer does nothing.
            if (pZKitSymbolLibrary2D != null)
            {
                ZKitSymbolLibrary2D* ptr = pZKitSymbolLibrary2D;
                Module1.ClearSymbolLibrary(ptr);
                Module1.delete(ptr);
                m_pZKitSymbolLibrary2D = null;
            }
        }

        public unsafe Int32 CreateTemplate()
        {
            // Gives back whatever GetSymbolEntryCount returns for the library, unchanged.
            return Module1.GetSymbolEntryCount(m_pZKitSymbolLibrary2D);
        }

        public unsafe Int32 CreateMaterial()
        {
            return Module1.GetSymbolCount(m_pZKitSymbolLibrary2D);
        }

        public unsafe void SetMaterialColor(Int32 materialId, System.Drawing.Color materialColor)
        {
            // The channels go over in R, G, B, A order, each widened from byte to unsigned 32
            // bits, so 0 to 255.
            Module1.SetSymbolBounds(m_pZKitSymbolLibrary2D, materialId, (UInt32)materialColor.R, (UInt32)materialColor.G, (UInt32)materialColor.B, (UInt32)materialColor.A);
        }

        public unsafe Int32 CreateSymbolInstance(Int32 templateId)
        {
            // Gives back the result of GetSymbolFlags for the template id, unchanged.
            return Module1.GetSymbolFlags(m_pZKitSymbolLibrary2D, templateId);
        }
        
        public unsafe void DeleteSymbol(Int32 symbolId)
        {
            Module1.SelectSymbolEntry(m_pZKitSymbolLibrary2D, symbolId);
        }

        public unsafe void DeleteTemplate(Int32 templateId)
        {
            Module1.ClearSymbolEntry(m_pZKitSymbolLibrary2D, templateId);
        }

        public unsafe void SetPosition(Int32 symbolId, Vector3 position)
        {
            dz_vector_t nativePosition = new dz_vector_t { x = position.X, y = position.Y, z = position.Z };
            // The vector is copied into a stack local, and only its address goes to the native
            // call.
            Module1.SetSymbolOrigin(m_pZKitSymbolLibrary2D, symbolId, &nativePosition);
        }

        /// <summary>
        /// Makes a template showing the bitmap, its pixel (0,0) placed at origin pixels from the
        /// symbol position. The pixels go over as 32-bit B, G, R, A rows.
        /// </summary>
        public unsafe Int32 CreateTexturedTemplate(System.Drawing.Bitmap bitmap, Vector2 origin)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            // Locking as Format32bppArgb converts any source format to 32-bit pixels while Scan0
            // is handed over.
            var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                return Module1.AddSymbolGlyph(m_pZKitSymbolLibrary2D, origin.X, origin.Y, (UInt32)bitmap.Width, (UInt32)bitmap.Height, (byte*)data.Scan0);
            }
            finally
            {
                // The unlock runs even if the native call throws, so the bitmap is never left
                // locked.
                bitmap.UnlockBits(data);
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Both branches reach ReleaseSymbolLibrary, so the native library is freed whether Dispose
        /// or the finalizer runs first.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeSymbolLibrary();
            }
            else
            {
                ReleaseSymbolLibrary();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
