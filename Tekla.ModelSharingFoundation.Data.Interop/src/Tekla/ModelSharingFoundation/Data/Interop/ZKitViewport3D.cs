using System;
using System.Linq;
using Tekla.Common.Geometry;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Tekla.ModelSharingFoundation.Data.Primitives;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// A viewport in which Z-KIT displays 3D graphics.
    /// </summary>
    /// <remarks>This handles interaction with Z-KIT and its rendering.
    /// </remarks>
    public partial class ZKitViewport3D : IDisposable
    {
        /// <summary>
        /// ID of initialized Z-KIT world object.
        /// </summary>
        private dz_world_t m_worldID = new dz_world_t();

        /// <summary>
        /// ID of initialized Z-KIT window object.
        /// </summary>
        private dz_window_t m_windowID = new dz_window_t();

        /// <summary>
        /// 3D scene encapsulating the geometry that should be displayed in this viewport.
        /// </summary>
        private dz_scene_t m_sceneID = new dz_scene_t();

        /// <summary>
        /// Context of the 3D scene encapsulating the geometry that should be displayed in this viewport.
        /// </summary>
        private dz_scenecontext_t m_sceneContextID = new dz_scenecontext_t();

        /// <summary>
        /// Viewpoint from which the geometry is viewed in this viewport.
        /// </summary>
        private dz_view_t m_viewID = new dz_view_t();

        /// <summary>
        /// Rendering device for rendering the geometry.
        /// </summary>
        private dz_renderingdevice_t m_renderingdeviceID = new dz_renderingdevice_t();

        /// <summary>
        /// ID of device context.
        /// The main purpose of the device context is to provide a valid handle to the hardware device.
        /// </summary>
        private dz_renderingdevicecontext_t m_renderingdevicecontextID = new dz_renderingdevicecontext_t();

        /// <summary>
        /// ID of navigational symbol shown in one of 3 corners of main view.
        /// </summary>
        private dz_windowdetailview_t m_compassViewID = new dz_windowdetailview_t();

        /// <summary>
        /// The Z-KIT scene used by the navigational symbol viewport.
        /// </summary>
        private dz_scene_t m_compassSceneID = new dz_scene_t();

        /// <summary>
        /// The Z-KIT scene context used by the navigational symbol viewport.
        /// </summary>
        private dz_scenecontext_t m_compassSceneContextID = new dz_scenecontext_t();

        /// <summary>
        /// Scene layer in which the navigational symbol object is displayed.
        /// </summary>
        private dz_layer_t m_compassObjectLayerID = new dz_layer_t();

        /// <summary>
        /// Scene layer in which the navigational symbol overlays are displayed.
        /// </summary>
        private dz_layer_t m_compassSymbolLayerID = new dz_layer_t();

        /// <summary>
        /// ID of presentation in which the navigational symbol object is displayed.
        /// </summary>
        private int m_objectLayerPresentationID = 0;

        /// <summary>
        /// ID of template in which east symbol of compass vectors are created.
        /// </summary>
        private int m_compassEastTemplateID = 0;

        /// <summary>
        /// ID of template in which west symbol of compass vectors are created.
        /// </summary>
        private int m_compassWestTemplateID = 0;

        /// <summary>
        /// ID of template in which height symbol of compass vectors are created.
        /// </summary>
        private int m_compassHeightTemplateID = 0;

        /// <summary>
        /// ID of template in which base symbol of compass vectors are created.
        /// </summary>
        private int m_compassBaseTemplateID = 0;

        /// <summary>
        /// ID of east symbol of compass vectors.
        /// </summary>
        private int m_compassEastObjectID = 0;

        /// <summary>
        /// ID of west symbol of compass vectors.
        /// </summary>
        private int m_compassWestObjectID = 0;

        /// <summary>
        /// ID of height symbol of compass vectors.
        /// </summary>
        private int m_compassHeightObjectID = 0;

        /// <summary>
        /// ID of base symbol of compass vectors.
        /// </summary>
        private int m_compassBaseObjectID = 0;

        /// <summary>
        /// ID of navigational x-symbol overlay.
        /// </summary>
        private int m_compassXSymbolObjectID = 0;

        /// <summary>
        /// ID of navigational y-symbol overlay.
        /// </summary>
        private int m_compassYSymbolObjectID = 0;

        /// <summary>
        /// ID of navigational z-symbol overlay.
        /// </summary>
        private int m_compassZSymbolObjectID = 0;

        /// <summary>
        /// ID of x-symbol template.
        /// </summary>
        private int m_compassXSymbolTemplateID = 0;

        /// <summary>
        /// ID of y-symbol template.
        /// </summary>
        private int m_compassYSymbolTemplateID = 0;

        /// <summary>
        /// ID of z-symbol template.
        /// </summary>
        private int m_compassZSymbolTemplateID = 0;

        /// <summary>
        /// ID of Z-KIT interactor object, that handles rotation, zoom and pan.
        /// An interactor in the environment of Z-KIT determines the behavior
        /// of a view to be navigated with the aid of the following on-screen input devices:
        /// - a pointing device (e.g. mouse)
        /// - keyboard
        /// An interactor in the environment of Z-KIT is derived from the class behavior.
        /// </summary>
        private dz_interactor_t m_interactorID = new dz_interactor_t();

        /// <summary>
        /// ZKitWindowWin32 object where the viewport is embedded.
        /// </summary>
        unsafe private ZKitWindowWin32 *m_pZKitWindowWin32 = null;

        /// <summary>
        /// Number of cursors.
        /// </summary>
        private int m_nCursors = 0;

        /// <summary>
        /// Array of native cursor handles; m_nCursors holds its length and both start empty.
        /// </summary>
        unsafe private HICON__ **m_aCursors = null;

        /// <summary>
        /// Defaults to true; passed to the OpenGL device as 1 or 0 when changed and a device
        /// context exists.
        /// </summary>
        private bool m_partialScreenUpdate = true;

        /// <summary>
        /// Defaults to false, meaning hardware acceleration stays on.
        /// </summary>
        private bool m_softwareRendering = false;

        private bool m_preemptiveRendering = false;

        /// <summary>
        /// When true, the OpenGL-only setters below store the flag but send nothing to the device.
        /// </summary>
        private bool m_useDX11Rendering = false;

        /// <summary>
        /// Width of background/ground color array.
        /// </summary>
        private uint m_colorArrayWidth = 0;

        /// <summary>
        /// Height of background/ground color array.
        /// </summary>
        private uint m_colorArrayHeight = 0;

        /// <summary>
        /// Background/ground color array.
        /// </summary>
        unsafe private dz_color_t* m_colorArray = null;


        /// <summary>
        /// Every flag is reset to the same defaults as the field initializers, and the compass view
        /// and object layer get explicit ID 0 so they read as not yet created.
        /// </summary>
        unsafe public ZKitViewport3D()
        {
            m_colorArray = null;
            m_pZKitWindowWin32 = null;
            m_nCursors = 0;
            m_aCursors = null;
            m_compassViewID = new dz_windowdetailview_t(0);
            m_compassObjectLayerID = new dz_layer_t(0);
            m_partialScreenUpdate = true;
            m_softwareRendering = false;
            m_preemptiveRendering = false;
            m_useDX11Rendering = false;

            // Colors
            SetBackgroundTable(null);
        }



        /// <summary>
        /// Cleanup goes through the same path as Dispose, so both rely on the IsValid checks to
        /// stay repeatable.
        /// </summary>
        private void OnCleanUp()
        {
            DestroyZKitObjects();
        }

        // destroy Z-KIT objects
        private void DestroyZKitObjects()
        {
            // The interactor is detached from the window before the library deletes it, so the
            // window never holds a deleted interactor. Resetting the field to ID 0 makes a second
            // call skip this block.
            dz_interactor_t interactorID = m_interactorID;
            if (interactorID.IsValid())
            {
                ZKit.dzg_windowdetachinteractor(m_worldID, m_windowID, interactorID);

                ZKit.dzg_librarydeleteinteractor(m_worldID, m_interactorID);
                m_interactorID = new dz_interactor_t(0);
            }

            // The scene context is only detached here, not deleted; the field is reset to ID 0 so
            // repeated cleanup, from Dispose and OnCleanUp, does nothing further.
            dz_scenecontext_t sceneContext = m_sceneContextID;
            if (sceneContext.IsValid())
            {
                ZKit.dzg_windowdetachscenecontext(m_worldID, m_windowID, sceneContext);
                m_sceneContextID = new dz_scenecontext_t(0);
            }

            // The view is torn down last, after the interactor and scene context that depend on
            // the window are detached.
            DestroyZKitView();
        }

        public bool PartialScreenRefresh
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_partialScreenUpdate;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Setting the same value again sends no native call. When DirectX 11 is in use or
                // no device context exists yet, only the field changes.
                if (m_partialScreenUpdate != value)
                {
                    m_partialScreenUpdate = value;
                    if (!m_useDX11Rendering)
                    {
                        dz_renderingdevicecontext_t renderingDeviceContext = m_renderingdevicecontextID;
                        if (renderingDeviceContext.IsValid())
                        {
                            ZKit.dzg_renderingdeviceopenglsetpartialscreenupdate(m_worldID, m_renderingdeviceID, renderingDeviceContext, value ? 1 : 0);
                        }
                    }
                }
            }
        }

        public bool SoftwareRendering
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_softwareRendering;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Only a change in value reaches the device, and only for an OpenGL device with a
                // valid context.
                if (this.m_softwareRendering != value)
                {
                    this.m_softwareRendering = value;

                    dz_renderingdevicecontext_t renderingDeviceContext = m_renderingdevicecontextID;
                    if (renderingDeviceContext.IsValid() && !this.m_useDX11Rendering)
                    {
                        // The device takes a hardware acceleration flag, the inverse of this
                        // property: true here sends 0, false sends 1.
                        int sw = 0;
                        if (value)
                        {
                            sw = 0;
                        }
                        else
                        {
                            sw = 1;
                        }
                        ZKit.dzg_renderingdeviceopenglsethardwareacceleration(m_worldID, m_renderingdeviceID, renderingDeviceContext, sw);
                    }
                }
            }
        }

        public bool PreemptiveRendering
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_preemptiveRendering;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (m_preemptiveRendering != value)
                {
                    m_preemptiveRendering = value;

                    // Update preemptive rendering (immediately, not waiting for paint message).
                    dz_renderingdevicecontext_t renderingDeviceContext = m_renderingdevicecontextID;
                    // Skipped for DirectX 11 or before the device context exists; the stored flag
                    // is all that changes then.
                    if (renderingDeviceContext.IsValid() && !m_useDX11Rendering)
                    {
                        ZKit.dzg_renderingdeviceopenglsetpreemptivescreenupdate(m_worldID, m_renderingdeviceID, renderingDeviceContext, value ? 1 : 0);
                    }
                }
            }
        }

        public bool UseDX11Rendering
        {

            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_useDX11Rendering;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Only the flag is stored; no native call is made, so the current device is not
                // switched here.
                if (m_useDX11Rendering != value)
                {
                    m_useDX11Rendering = value;
                }
            }
        }

        // switch to perspective camera
        public void SetPerspectiveMode()
        {
            ZKit.dzg_windowsetprojectiontype(m_worldID, m_windowID, dz_projectiontype_e.dz_projectiontype_perspective);
            // setup release case to use new projection type
            ZKit.RefreshWindow(m_worldID, m_windowID);
            // force redraw via windows paint message
            ZKit.gll_windowchangecb(m_worldID, m_windowID, 0, 0);
        }

        // switch to orthogonal camera
        public void SetOrthogonalMode()
        {
            ZKit.dzg_windowsetprojectiontype(m_worldID, m_windowID, dz_projectiontype_e.dz_projectiontype_orthogonal);
            // setup release case to use new projection type
            ZKit.RefreshWindow(m_worldID, m_windowID);
            // force redraw via windows paint message
            ZKit.gll_windowchangecb(m_worldID, m_windowID, 0, 0);
        }

        // set view scale factor
        public void SetCameraViewScale(double viewScale)
        {
            // limit check
            if (!(viewScale > 1e10) && !(viewScale < 1e-10))
            {
                // set device view zoom factor
                ZKit.dzg_windowsetscalefactor(m_worldID, m_windowID, viewScale / 1000.0);
                // setup release case to use new view zoom factor
                ZKit.RefreshWindow(m_worldID, m_windowID);
                // force redraw via windows paint message
                ZKit.gll_windowchangecb(m_worldID, m_windowID, 0, 0);
            }
        }

        // set view angle of field (changes from normal lens to fish-eye lens)
        public void SetCameraViewAngle(double viewAngleInDegrees)
        {
            // limit check
            if (!(viewAngleInDegrees > 89.0) && !(viewAngleInDegrees < 1.0))
            {
                // set device view angle
                ZKit.dzg_windowsetviewangle(m_worldID, m_windowID, viewAngleInDegrees);
                // setup release case to use new view angle factor
                ZKit.RefreshWindow(m_worldID, m_windowID);
                // force redraw via windows paint message
                ZKit.gll_windowchangecb(m_worldID, m_windowID, 0, 0);
            }
        }

        /// <summary>
        /// Empty; rendering is not driven from here.
        /// </summary>
        public void OnRender()
        {
        }

        public UInt32 GetMessageExtraInfo()
        {
            UInt32 lmsg = 0;

            // Returns 0 when the toolkit is unavailable or no window is embedded yet.
            if (ZKit.ZKIT_AVAILABLE)
            {
                unsafe
                {
                    if (this.m_pZKitWindowWin32 != null)
                    {
                        lmsg = (UInt32)ZKit.GetMessageExtraInfo();
                    }
                }
            }

            return lmsg;
        }

        public int GetMessageTime()
        {
            Int32 lmsg = ZKit.GetMessageTime();
            return lmsg;
        }

        // call it when window has been resized to update view
        public void OnSize([In] Vector2 viewSize)
        {
            // Force update
            ZKit.RefreshWindow(m_worldID, m_windowID);
            // Force redraw via windows paint message
            ZKit.gll_windowchangecb(m_worldID, m_windowID, 0, 0);
        }

        /// <summary>
        /// The model's world, window, scene and scene context that this viewport shows.
        /// </summary>
        public ViewBinding ViewBinding
        {
            set
            {
                m_worldID = value.getWorldID();
                m_windowID = value.getWindowID();
                m_sceneID = value.getSceneID();
                m_sceneContextID = value.getSceneContextID();
            }
        }

        /// <summary>
        /// Embeds the Z-KIT window as a child of the parent window and returns its handle. The
        /// scene context and a navigation interactor are attached to the window.
        /// </summary>
        public unsafe HandleRef CreateZKitView(HandleRef hwndParent)
        {
            ZKitWindowWin32* memory = (ZKitWindowWin32*)Module1.@new(64ul);
            bool constructed = false;
            try
            {
                m_pZKitWindowWin32 = memory != null ? Module1.AttachWindowHandle(memory, (HWND__*)hwndParent.Handle, true) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Module1.delete(memory);
            }
            ZKit.dzg_windowattachscenecontext(m_worldID, m_windowID, m_sceneContextID);
            dz_interactor_t interactorID;
            ZKit.dzg_librarycreateinteractor_debug(m_worldID, default(dz_interactortype_e), &interactorID, null, 0);
            m_interactorID = interactorID;
            ZKit.dzg_windowattachinteractor(m_worldID, m_windowID, m_interactorID);
            return new HandleRef(this, ZKit.GetWindowHandle(m_pZKitWindowWin32));
        }

        public unsafe void DestroyZKitView()
        {
            if (m_pZKitWindowWin32 != null)
            {
                Module1.DisposeWindowWin32(m_pZKitWindowWin32);
                Module1.delete(m_pZKitWindowWin32);
                m_pZKitWindowWin32 = null;
            }
        }

        // set camera location, viewing direction and up vector
        public void SetCameraOrientation(Vector3 location, UnitVector3 direction, UnitVector3 upVector)
        {
            ZKit.dzg_windowsetorientation(m_worldID, m_windowID, location.X, location.Y, location.Z,
                direction.X, direction.Y, direction.Z, upVector.X, upVector.Y, upVector.Z);
            ZKit.RefreshWindow(m_worldID, m_windowID);
            ZKit.gll_windowchangecb(m_worldID, m_windowID, 0, 0);
        }

        /// <summary>
        /// Rows of background colours, top row first; null leaves the device's own background.
        /// </summary>
        public unsafe void SetBackgroundTable(System.Drawing.Color[][] backgroundTable)
        {
            Module1.delete(m_colorArray);
            m_colorArray = null;
            m_colorArrayHeight = backgroundTable == null ? 0u : (uint)backgroundTable.Length;
            m_colorArrayWidth = m_colorArrayHeight == 0 ? 0u : (uint)backgroundTable[0].Length;
            if (m_colorArrayHeight == 0 || m_colorArrayWidth == 0)
                return;
            m_colorArray = (dz_color_t*)Module1.@new((ulong)(m_colorArrayWidth * m_colorArrayHeight * sizeof(dz_color_t)));
            for (int y = 0; y < m_colorArrayHeight; y++)
                for (int x = 0; x < m_colorArrayWidth; x++)
                    m_colorArray[y * m_colorArrayWidth + x] = Module1.ToNativeColor(backgroundTable[y][x]);
            if (m_renderingdevicecontextID.IsValid() && !m_useDX11Rendering)
                ZKit.dzg_renderingdeviceopenglsetbackgroundcolortable(m_worldID, m_renderingdeviceID, m_renderingdevicecontextID, m_colorArrayWidth, m_colorArrayHeight, m_colorArray);
        }

        #region Cursors

        /// <summary>
        /// Appends a native cursor handle and returns its index, the id SetCursor takes.
        /// </summary>
        private unsafe int AddCursor(void* cursor)
        {
            HICON__** cursors = (HICON__**)Module1.@new((ulong)((m_nCursors + 1) * sizeof(void*)));
            for (int i = 0; i < m_nCursors; i++)
                cursors[i] = m_aCursors[i];
            cursors[m_nCursors] = (HICON__*)cursor;
            Module1.delete(m_aCursors);
            m_aCursors = cursors;
            return m_nCursors++;
        }

        public unsafe int CreateCursor(BitmapCursor bitmapCursor)
        {
            return AddCursor(ZKit.CreateCursor((int)bitmapCursor));
        }

        /// <summary>
        /// Pixels of the colour key become transparent.
        /// </summary>
        public unsafe int CreateCursorFromBitmap(int hotSpotX, int hotSpotY, System.Drawing.Bitmap bitmap, System.Drawing.Color colorKey)
        {
            var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                return AddCursor(ZKit.CreateCursorFromBitmap(hotSpotX, hotSpotY, bitmap.Width, bitmap.Height, (int*)data.Scan0, colorKey.ToArgb()));
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        public unsafe int CreateCursorFromFile(string fileName)
        {
            fixed (char* pFileName = fileName)
                return AddCursor(ZKit.CreateCursorFromFile(pFileName));
        }

        /// <summary>
        /// An id not made by the Create calls, or a call before the window exists, does nothing.
        /// </summary>
        public unsafe void SetCursor(int cursorId)
        {
            if (m_pZKitWindowWin32 != null && cursorId >= 0 && cursorId < m_nCursors)
                Module1.SetWindowIcon(m_pZKitWindowWin32, m_aCursors[cursorId]);
        }

        public unsafe void SetCustomCursorLines(System.Collections.Generic.IEnumerable<Segment3> customCursorLines)
        {
            Segment3[] segments = customCursorLines == null ? new Segment3[0] : customCursorLines.ToArray();
            dzg_cursorcustomline_t* lines = stackalloc dzg_cursorcustomline_t[segments.Length];
            for (int i = 0; i < segments.Length; i++)
            {
                Vector3 start = segments[i].NegativeEnd, end = segments[i].PositiveEnd;
                lines[i] = new dzg_cursorcustomline_t { x1 = start.X, y1 = start.Y, z1 = start.Z, x2 = end.X, y2 = end.Y, z2 = end.Z };
            }
            ZKit.dzg_interactorsetcustomcursorlines(m_worldID, m_interactorID, segments.Length, lines);
        }

        #endregion

        #region Touch

        /// <summary>
        /// Registers the window for touch messages; returns nonzero on success.
        /// </summary>
        public unsafe int RegisterTouchWindow(bool fineTouch, bool wantPalm)
        {
            return ZKit.RegisterTouchWindow(m_pZKitWindowWin32, (fineTouch ? 1u : 0u) | (wantPalm ? 2u : 0u));
        }

        public unsafe void UnregisterTouchWindow()
        {
            ZKit.UnregisterTouchWindow(m_pZKitWindowWin32);
        }

        /// <summary>
        /// The touch points of a touch message (its lParam and point count); empty when they
        /// cannot be read.
        /// </summary>
        public unsafe TouchInput[] GetTouchInputs(IntPtr lParam, int count)
        {
            long* data = stackalloc long[8 * Math.Max(count, 1)];
            if (!ZKit.GetTouchInputs(lParam, count, data))
                return new TouchInput[0];
            var inputs = new TouchInput[count];
            for (int i = 0; i < count; i++)
            {
                long* d = data + i * 8;
                inputs[i] = new TouchInput((int)d[0], (int)d[1], (int)d[2], (int)d[3], (int)d[4], (IntPtr)d[5], (int)d[6], (int)d[7]);
            }
            return inputs;
        }

        #endregion

        /// <summary>
        /// Lets corrupted-state exceptions from native teardown reach this method. Both disposing
        /// and non-disposing calls do the same native cleanup.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            DestroyZKitObjects();
        }

        public void Dispose()
        {
            this.Dispose(disposing: true);
            // The finalizer is suppressed because the native objects have already been released.
            GC.SuppressFinalize(this);
        }
    }
}
