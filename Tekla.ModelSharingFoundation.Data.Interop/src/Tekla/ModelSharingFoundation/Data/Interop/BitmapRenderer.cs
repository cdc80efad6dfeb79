using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;


namespace Tekla.ModelSharingFoundation.Data.Interop
{
    #region Class BitmapRenderer
    /// <summary>
    /// Represents a ViewBinding that is opaque for the .Net but visible for the native world
    /// </summary>
    public class ViewBinding
    {
        #region Constructor
        /// <summary>
        /// Holds the four native identifiers as given; nothing here checks or releases them, and
        /// the window identifier is not used by the renderer.
        /// </summary>
        internal ViewBinding( dz_world_t worldID, dz_window_t windowID, dz_scene_t sceneId, dz_scenecontext_t sceneContextID )
        {
            m_worldID = worldID;
            m_windowID = windowID;
            m_sceneID = sceneId;
            m_sceneContextID = sceneContextID;
        }
        #endregion


        #region getters for the native ids
        internal dz_world_t getWorldID()
        {
            return m_worldID;
        }

        internal dz_window_t getWindowID()
        {
            return m_windowID;
        }

        internal dz_scene_t getSceneID()
        {
            return m_sceneID;
        }

        internal dz_scenecontext_t getSceneContextID()
        {
            return m_sceneContextID;
        }
        #endregion

        #region Attributes

        dz_world_t      m_worldID;
        dz_window_t     m_windowID;
        dz_scene_t      m_sceneID;
        dz_scenecontext_t m_sceneContextID;

        #endregion
    }

    /// <summary>
    /// Represents a bitmap renderer
    /// </summary>
    public class BitmapRenderer : IDisposable
    {

        #region Constructor for the BitmapRenderer
        /// <summary>
        /// Calling the constructor of the native Component Zkit.BitmapRenderer.
        /// Libraries needed are Zkit.BitmapRendering.
        /// </summary>
        /// <param name="viewBinding"></param>
        public unsafe BitmapRenderer( ViewBinding viewBinding )
        {
            // local pointer, so that members are not left empty or separated, when an exception is thrown
            ZKitBitmapRenderer* zkitBitmapRenderer = (ZKitBitmapRenderer*)Module1.@new( 20 );
            // Becomes true only after the native create call returns, so the finally block frees
            // the raw allocation only when that call throws.
            bool constructed = false;
            ZKitBitmapRenderer* createdRenderer;

            try
            {
                // handle out-of-memory
                if (zkitBitmapRenderer != null)
                    createdRenderer = Module1.CreateBitmapRenderer( zkitBitmapRenderer, viewBinding.getWorldID(), viewBinding.getSceneID(), viewBinding.getSceneContextID() );
                else
                    createdRenderer = null;

                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Module1.delete( zkitBitmapRenderer );
            }

            // Assigned after the try block, so the field is set only when construction succeeds;
            // on out-of-memory it stays null.
            m_pZkitBitmapRenderer = createdRenderer;
        }

        /// <summary>
        /// Freeing the allocated memory inside the native constructor call.Libraries needed are Zkit.BitmapRendering
        /// </summary>
        void pFreeNativeResources()
        {
            FreeNativeResources();
        }

        unsafe void FreeNativeResources()
        {
            // The null check and the reset to null make repeated calls harmless, so Dispose can
            // run more than once.
            ZKitBitmapRenderer* zkitBitmapRenderer = m_pZkitBitmapRenderer;
            if (zkitBitmapRenderer != null)
            {
                // The native dispose runs before delete because it releases what creation
                // allocated inside that memory.
                Module1.DisposeBitmapRenderer( zkitBitmapRenderer );
                Module1.delete( zkitBitmapRenderer );
                m_pZkitBitmapRenderer = null;
            }
        }
        #endregion



        #region Private Methods

        unsafe public System.Drawing.Bitmap CreateBitmap( ras_image_s* rasImage )
        {
            int width = Module1.ras_getwidth( rasImage );
            int height = Module1.ras_getheight( rasImage );
            // Four bytes per pixel, so for a 100 by 50 image stride is 400 and size is 20000
            // bytes.
            int stride = width * 4;
            int size = height * stride;

            // fill bitmap buffer and create
            byte[] bitmapBuffer = new byte[ size ];
            int index = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int color = Module1.ras_getpixel( rasImage, x, y );
                    // Format32bppArgb reads little-endian memory as B, G, R, A.
                    bitmapBuffer[ index++ ] = (byte)(color >>  0); // blue
                    bitmapBuffer[ index++ ] = (byte)(color >>  8); // green
                    bitmapBuffer[ index++ ] = (byte)(color >> 16); // red
                    // Alpha is always fully opaque; any alpha in the source pixel is ignored.
                    bitmapBuffer[ index++ ] = 0xff; // alpha
                }
            }

            // The pixels are copied into the bitmap's own memory, so no buffer outlives this call.
            Bitmap newImage = new Bitmap( width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb );
            BitmapData bitmapData = newImage.LockBits( new Rectangle( 0, 0, width, height ), ImageLockMode.WriteOnly, newImage.PixelFormat );
            Marshal.Copy( bitmapBuffer, 0, bitmapData.Scan0, size );
            newImage.UnlockBits( bitmapData );

            return newImage;
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Renders the model seen from location along direction, scale world units to a pixel. Null
        /// when the renderer makes no image.
        /// </summary>
        public unsafe Bitmap RenderToOrthogonal( Tekla.Common.Geometry.Vector3 location, Tekla.Common.Geometry.UnitVector3 direction, Tekla.Common.Geometry.UnitVector3 upVector, int width, int height, double viewScale )
        {
            dz_vector_t nativeLocation = new dz_vector_t { x = location.X, y = location.Y, z = location.Z };
            dz_vector_t nativeDirection = new dz_vector_t { x = direction.X, y = direction.Y, z = direction.Z };
            dz_vector_t nativeUpVector = new dz_vector_t { x = upVector.X, y = upVector.Y, z = upVector.Z };
            ras_image_s* image = null;
            if (!Module1.RenderBitmapToImage( m_pZkitBitmapRenderer, &nativeLocation, &nativeDirection, &nativeUpVector, viewScale, width, height, &image ))
                return null;
            try
            {
                return CreateBitmap( image );
            }
            finally
            {
                Module1.ras_destroy( image );
            }
        }

        /// <summary>
        /// Renders the model in perspective with the view angle in degrees.
        /// </summary>
        public unsafe Bitmap RenderToPerspective( Tekla.Common.Geometry.Vector3 location, Tekla.Common.Geometry.UnitVector3 direction, Tekla.Common.Geometry.UnitVector3 upVector, int width, int height, double viewAngle )
        {
            dz_vector_t nativeLocation = new dz_vector_t { x = location.X, y = location.Y, z = location.Z };
            dz_vector_t nativeDirection = new dz_vector_t { x = direction.X, y = direction.Y, z = direction.Z };
            dz_vector_t nativeUpVector = new dz_vector_t { x = upVector.X, y = upVector.Y, z = upVector.Z };
            ras_image_s* image = null;
            if (!Module1.RenderBitmapPreview( m_pZkitBitmapRenderer, &nativeLocation, &nativeDirection, &nativeUpVector, viewAngle, width, height, &image ))
                return null;
            try
            {
                return CreateBitmap( image );
            }
            finally
            {
                Module1.ras_destroy( image );
            }
        }

        #endregion

        #region Attributes
        unsafe ZKitBitmapRenderer* m_pZkitBitmapRenderer;
        #endregion

        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
        {
            // Native resources are freed whether disposing is true or false.
            FreeNativeResources();
        }

        /// <summary>
        /// Calling the Disposemethod to free memory
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        #endregion

    }
    #endregion
}
