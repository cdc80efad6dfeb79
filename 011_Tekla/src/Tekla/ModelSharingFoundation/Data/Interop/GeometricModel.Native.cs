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
    public class InteropForeignObjectManager : IDisposable
    {
        unsafe internal ImportSDK.ForeignObjectManager* m_pForeignObjectManager;
        unsafe public InteropForeignObjectManager()
        {
            // Raw native memory is allocated first and then constructed in place. The finally
            // block frees the raw block only if construction threw. If allocation returns null,
            // the pointer stays null and every member then throws ObjectDisposedException.
            ImportSDK.ForeignObjectManager* memory = (ImportSDK.ForeignObjectManager*)Module1.@new(8ul);
            ImportSDK.ForeignObjectManager* pForeignObjectManager;
            bool constructed = false;
            try
            {
                if (memory != null)
                    pForeignObjectManager = Module1.CloneForeignObjectManager(memory);
                else
                    pForeignObjectManager = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    Module1.delete(memory);
            }
            // The pointer is stored only after construction succeeded, so a failed constructor
            // never leaves a half-built object referenced.
            m_pForeignObjectManager = pForeignObjectManager;
        }
        ~InteropForeignObjectManager()
        {
            Dispose(false);
        }
        /// <summary>
        /// The pointer is nulled after delete, so repeated Dispose calls or a finaliser run after
        /// Dispose do nothing.
        /// </summary>
        unsafe void ReleaseForeignObjectManager()
        {
            ImportSDK.ForeignObjectManager* pForeignObjectManager = m_pForeignObjectManager;
            if (pForeignObjectManager != null)
            {
                ImportSDK.ForeignObjectManager* ptr = pForeignObjectManager;
                // The manager is closed before its memory is freed.
                Module1.CloseForeignObjectManager(ptr);
                Module1.delete(ptr);
                m_pForeignObjectManager = null;
            }
        }

        public unsafe string CacheDirectory
        {
            get
            {
                ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
                // Every member checks the pointer, so use after Dispose throws instead of touching
                // freed memory.
                if (foreignObjectManager == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                else
                    return StringConverter.FromNative(Module1.GetForeignObjectManagerName(foreignObjectManager));
            }
            set
            {
                ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
                if (foreignObjectManager == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                fixed (char* pName = value)
                    Module1.SetForeignObjectManagerName(foreignObjectManager, (NativeRuntime.ControlBlock*)pName);
            }
        }

        public unsafe bool Caching
        {
            get
            {
                ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
                if (foreignObjectManager == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                return Module1.IsForeignObjectManagerOpen(foreignObjectManager);
            }
            set
            {
                ImportSDK.ForeignObjectManager* pMgr = m_pForeignObjectManager;
                if (pMgr == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                // The same value is passed to two native calls, in this order.
                Module1.SetForeignObjectManagerEnabled(pMgr, value);
                Module1.SetForeignObjectManagerFlag(m_pForeignObjectManager, value);
            }
        }

        public unsafe void AddHandlersFromRegistry()
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            else
                Module1.FlushReferenceManager(foreignObjectManager);
        }
        public unsafe void ClearHandlers()
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            else
                Module1.ResetReferenceManager(foreignObjectManager);
        }

        public unsafe void UnloadReferenceFile(int referenceFileID)
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            Module1.HasReferenceFileId(foreignObjectManager, (ImportSDK.ReferenceFileID_e)referenceFileID);
        }

        unsafe internal bool CancelLoading(ImportSDK.ReferenceFileID_e referenceFileID)
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            // An id of zero returns false without reaching native code.
            if (referenceFileID == 0)
                return false;
            return Module1.HasReferenceFile(foreignObjectManager, referenceFileID);
        }

        /// <summary>
        /// Starts loading the file and returns the id the manager gives it. Whether the load
        /// succeeds is told by the reference file's progress status and import log.
        /// </summary>
        public unsafe int LoadReferenceFile(string fileName)
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            fixed (char* pFileName = fileName)
                return (int)Module1.GetReferenceFileIdForName(foreignObjectManager, (NativeRuntime.ControlBlock*)pFileName);
        }

        public unsafe void AddHandlerLocation(string handlerLocation)
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            fixed (char* pLocation = handlerLocation)
                Module1.RemoveReferenceFile(foreignObjectManager, (NativeRuntime.ControlBlock*)pLocation);
        }

        public unsafe bool DeleteReferenceFileCache(string sourceFileName, int plugInVersion)
        {
            ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
            if (foreignObjectManager == null)
                throw new ObjectDisposedException("ForeignObjectManager disposed");
            fixed (char* pFileName = sourceFileName)
                return Module1.SetReferenceFileFlag(foreignObjectManager, (NativeRuntime.ControlBlock*)pFileName, (uint)plugInVersion);
        }

        /// <summary>
        /// A snapshot of the import plug-ins the manager has found.
        /// </summary>
        public unsafe IEnumerable<PlugInInformation> PlugIns
        {
            get
            {
                ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
                if (foreignObjectManager == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                var plugIns = new List<PlugInInformation>();
                ImportSDK.PluginInfoContainer* container = (ImportSDK.PluginInfoContainer*)Module1.@new(24ul);
                try
                {
                    container = Module1.AddPluginInfoContainer(foreignObjectManager, container);
                    for (uint index = 0; index < Module1.GetPluginInfoCount(container); index++)
                    {
                        ImportSDK.PluginInfo* plugIn = Module1.GetPluginInfoAt(container, index);
                        plugIns.Add(new PlugInInformation(StringConverter.FromNative(Module1.GetPluginName(plugIn)),
                            StringConverter.FromNative(Module1.GetPluginVersion(plugIn)), StringConverter.FromNative(Module1.GetPluginPath(plugIn))));
                    }
                }
                finally
                {
                    Module1.ClearPluginInfoContainer(container);
                    Module1.delete(container);
                }
                return plugIns;
            }
        }

        /// <summary>
        /// A snapshot of the files in the cache directory.
        /// </summary>
        public unsafe IEnumerable<CachedFileInformation> CachedFileInformations
        {
            get
            {
                ImportSDK.ForeignObjectManager* foreignObjectManager = m_pForeignObjectManager;
                if (foreignObjectManager == null)
                    throw new ObjectDisposedException("ForeignObjectManager disposed");
                var cachedFiles = new List<CachedFileInformation>();
                ImportSDK.CacheInfoContainer* container = (ImportSDK.CacheInfoContainer*)Module1.@new(24ul);
                try
                {
                    container = Module1.AddCacheInfoContainer(foreignObjectManager, container);
                    for (uint index = 0; index < Module1.GetCacheInfoContainerCount(container); index++)
                    {
                        ImportSDK.CacheInfo* cacheInfo = Module1.GetCacheInfoAt(container, index);
                        cachedFiles.Add(new CachedFileInformation(StringConverter.FromNative(Module1.GetCacheInfoName(cacheInfo)),
                            FromNative(Module1.GetCacheInfoModified(cacheInfo)), FromNative(Module1.GetCacheInfoCreated(cacheInfo)),
                            (int)Module1.GetCacheInfoCount(cacheInfo), (int)Module1.GetCacheInfoSize(cacheInfo)));
                    }
                }
                finally
                {
                    Module1.ClearCacheInfoContainer(container);
                    Module1.delete(container);
                }
                return cachedFiles;
            }
        }

        private static unsafe DateTime FromNative(ImportCommon.SystemTime_s* time)
        {
            return new DateTime(time->wYear, time->wMonth, time->wDay, time->wHour, time->wMinute, time->wSecond, time->wMilliseconds);
        }

        #region IDisposable Members

        /// <summary>
        /// Both paths release the same native block, because this class holds no managed resources
        /// that need disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseForeignObjectManager();
            }
            else
            {
                ReleaseForeignObjectManager();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    public class InteropCamera
    {
        bool isPerspective = false;
        Vector3 _location;
        UnitVector3 _direction;
        UnitVector3 _upVector;
        Vector2 _perspectiveViewSize;
        Angle _perspectiveViewAngle;
        /// <summary>
        /// The scale is left at 0 unless FromOrthogonal sets it. An orthogonal camera built with
        /// scale 0 would divide by zero.
        /// </summary>
        double _orthogonalViewScale = 0;

        /// <summary>
        /// Only the fields of the chosen projection are set; the others keep their defaults.
        /// </summary>
        public static InteropCamera FromPerspective(Vector3 location, UnitVector3 direction, UnitVector3 upVector, Vector2 viewSize, Angle viewAngle)
        {
            InteropCamera cam = new InteropCamera();
            cam.isPerspective = true;
            cam._location = location;
            cam._direction = direction;
            cam._upVector = upVector;
            cam._perspectiveViewSize = viewSize;
            cam._perspectiveViewAngle = viewAngle;
            return cam;
        }
        public static InteropCamera FromOrthogonal(Vector3 location, UnitVector3 direction, UnitVector3 upVector, double viewScale)
        {
            InteropCamera cam = new InteropCamera();
            cam.isPerspective = false;
            cam._location = location;
            cam._direction = direction;
            cam._upVector = upVector;
            cam._orthogonalViewScale = viewScale;
            return cam;
        }

        public Vector2 WorldToView(Vector3 worldPosition, Vector2 viewSize)
        {
            // The side vector is direction × up, so direction and up must not be parallel or the
            // cross product cannot be normalised.
            UnitVector3 sideVector = _direction.UnitCross(_upVector);
            if (!isPerspective)
            {
                Vector3 diff = worldPosition - _location;
                double _halfViewHeight = (double)viewSize.Y * 0.5;
                double viewPosX = (double)(diff.Dot(sideVector) / _orthogonalViewScale);
                // Orthogonal projection has no depth term, so _orthogonalViewScale is world units
                // per pixel. For example, a scale of 0.5 with a side offset of 10 puts the point
                // 20 px right of the centre. A camera built by FromPerspective keeps the scale at
                // 0, but this branch only runs for orthogonal cameras.
                return new Vector2((double)viewSize.X * 0.5 + viewPosX, _halfViewHeight - diff.Dot(_upVector) / _orthogonalViewScale);
            }

            double ratio;
            // The half-angle is measured across the longer side of the view, so ratio is the
            // distance in pixels from the eye to the image plane. For example, an 800x600 view
            // with a 90° angle gives tan 45° = 1, so ratio = 400.
            if (viewSize.Y > viewSize.X)
                ratio = (double)viewSize.Y * 0.5 / Math.Tan(_perspectiveViewAngle.Radians * 0.5);
            else
                ratio = (double)viewSize.X * 0.5 / Math.Tan(_perspectiveViewAngle.Radians * 0.5);

            Vector3 worldPositionNew = worldPosition - _location;

            double depthPosition = worldPositionNew.Dot(_direction);
            // The sign is negated because view Y grows downward while the up vector points up on
            // screen.
            double verticalViewPosition = -worldPositionNew.Dot(_upVector);
            double horizontalViewPosition = worldPositionNew.Dot(sideVector);

            Vector2 viewPosition = new Vector2(horizontalViewPosition, verticalViewPosition);
            Vector2 halfViewSize = viewSize / 2d;

            // This is a perspective divide by depth along the view direction. With ratio 400, a
            // point 10 units ahead and 5 units to the side lands at 5*400/10 + 400 = 600 px. A
            // depth of zero divides by zero, and points behind the camera (negative depth) come
            // out mirrored through the centre.
            return viewPosition * ratio / depthPosition + halfViewSize;
        }

        /// <summary>
        /// Writes the camera as the native picker reads it: location, direction and up vector,
        /// then 1 for perspective or 0, the orthogonal scale, the view angle in radians and the
        /// perspective view size (14 doubles).
        /// </summary>
        internal unsafe void ToNative(double* camera)
        {
            camera[0] = _location.X; camera[1] = _location.Y; camera[2] = _location.Z;
            camera[3] = _direction.X; camera[4] = _direction.Y; camera[5] = _direction.Z;
            camera[6] = _upVector.X; camera[7] = _upVector.Y; camera[8] = _upVector.Z;
            camera[9] = isPerspective ? 1 : 0;
            camera[10] = _orthogonalViewScale;
            camera[11] = _perspectiveViewAngle.Radians;
            camera[12] = _perspectiveViewSize.X; camera[13] = _perspectiveViewSize.Y;
        }

        public Ray3 ViewToWorld(Vector2 viewPosition, Vector2 viewSize)
        {
            UnitVector3 sideVector = _direction.UnitCross(_upVector);
            if (!isPerspective)
            {
                Vector2 halfViewSize = viewSize / 2d;
                Vector2 diff = viewPosition - halfViewSize;
                Vector3 upepndicularPart = _upVector * diff.Y;
                // This is the inverse of the orthogonal WorldToView. Pixels are scaled back to
                // world units, and every ray is parallel to _direction, starting on the plane
                // through _location.
                Vector3 originalPosition = (sideVector * diff.X - upepndicularPart) * _orthogonalViewScale;
                Vector3 fromPosition = _location + originalPosition;
                Ray3 ray = new Ray3(fromPosition, _direction);
                return ray;
            }

            double ratio;
            if (viewSize.Y > viewSize.X)
                ratio = (double)viewSize.Y * 0.5 / Math.Tan(_perspectiveViewAngle.Radians * 0.5);
            else
                ratio = (double)viewSize.X * 0.5 / Math.Tan(_perspectiveViewAngle.Radians * 0.5);

            double horizontalViewPosition = viewPosition.X - viewSize.X * 0.5;
            double verticalViewPosition = -(viewPosition.Y - viewSize.Y * 0.5);

            Vector3 verticalPart = _upVector * verticalViewPosition;
            Vector3 horizontalPart = sideVector * horizontalViewPosition;

            // Putting _direction at ratio pixels ahead and adding the pixel offsets gives the ray
            // through that pixel. All perspective rays start at the eye position. Ratio must match
            // WorldToView so the two functions stay inverse.
            Vector3 viewDirection = _direction * ratio + horizontalPart + verticalPart;
            UnitVector3 dir = viewDirection.GetNormalized();

            Ray3 viewRay = new Ray3(_location, dir);
            return viewRay;
        }
    }
    public partial class GeometricModel : IDisposable
    {
        unsafe ZKitModel* m_pZKitModel;
        unsafe ZKitPicker* m_pZKitPicker;
        /// <summary>
        /// Both maps are keyed by the managed grid objects and hold native ids, so lookups depend
        /// on GridPlane and GridLine equality.
        /// </summary>
        Dictionary<GridPlane, int> m_gridPlaneIds;
        Dictionary<GridPlane, Dictionary<GridLine, int>> m_gridLineIds;
        unsafe public GeometricModel()
        {
            // The model must be created before the picker, because the picker is attached to
            // m_pZKitModel. If the model pointer is null, the picker receives null.
            ZKitModel* modelMemory = (ZKitModel*)Module1.@new(2648ul);
            ZKitModel* pZKitModel;
            bool modelConstructed = false;
            try
            {
                if (modelMemory != null)
                    pZKitModel = Module1.CloneModel(modelMemory);
                else
                    pZKitModel = null;
                modelConstructed = true;
            }
            finally
            {
                if (!modelConstructed)
                    Module1.delete(modelMemory);
            }
            m_pZKitModel = pZKitModel;

            ZKitPicker* pickerMemory = (ZKitPicker*)Module1.@new(104ul);
            ZKitPicker* pZKitPicker;
            bool pickerConstructed = false;
            try
            {
                if (pickerMemory != null)
                    pZKitPicker = Module1.AttachPickerToModel(pickerMemory, m_pZKitModel);
                else
                    pZKitPicker = null;
                pickerConstructed = true;
            }
            finally
            {
                if (!pickerConstructed)
                    Module1.delete(pickerMemory);
            }
            m_pZKitPicker = pZKitPicker;
            m_gridPlaneIds = new Dictionary<GridPlane, int>();
            m_gridLineIds = new Dictionary<GridPlane, Dictionary<GridLine, int>>();
        }

        /// <summary>
        /// The picker is released before the model it is attached to, the reverse of construction
        /// order.
        /// </summary>
        unsafe void ReleaseNativeModel()
        {
            ZKitPicker* pZKitPicker = m_pZKitPicker;
            if (pZKitPicker != null)
            {
                ZKitPicker* picker = pZKitPicker;
                Module1.DisposePicker(picker);
                Module1.delete(picker);
                m_pZKitPicker = null;
            }
            ZKitModel* pZKitModel = m_pZKitModel;
            if (pZKitModel != null)
            {
                ZKitModel* model = pZKitModel;
                Module1.DisposeModel(model);
                Module1.delete(model);
                m_pZKitModel = null;
            }
        }

        public unsafe ViewBinding ViewBinding
        {
            get
            {
                // A new ViewBinding is built on every read, but each one wraps the same native
                // world, window, scene and context handles.
                return new ViewBinding(Module1.GetModelWorld(m_pZKitModel), Module1.GetModelWindow(m_pZKitModel), Module1.GetModelScene(m_pZKitModel), Module1.GetModelSceneContext(m_pZKitModel));
            }
        }

        #region Dynamic Clipping Planes

        public unsafe void DeleteDynamicClippingPlane(int dynamicClippingPlaneId)
        {
            Module1.RemoveClippingPlane(Module1.GetClippingPlanes(m_pZKitModel), dynamicClippingPlaneId);
        }

        public unsafe void SetDynamicClippingPlaneState(int dynamicClippingPlaneId, DynamicClippingPlaneState dynamicClippingPlaneState)
        {
            // Any state value not listed falls through without calling native code.
            switch (dynamicClippingPlaneState)
            {
                case DynamicClippingPlaneState.Default:
                    Module1.SetClippingPlaneState(Module1.GetClippingPlanes(m_pZKitModel), dynamicClippingPlaneId, DynamiClippingPlaneState_e.Normal);
                    break;
                case DynamicClippingPlaneState.Selected:
                    Module1.SetClippingPlaneState(Module1.GetClippingPlanes(m_pZKitModel), dynamicClippingPlaneId, DynamiClippingPlaneState_e.Selected);
                    break;
                case DynamicClippingPlaneState.Dragging:
                    Module1.SetClippingPlaneState(Module1.GetClippingPlanes(m_pZKitModel), dynamicClippingPlaneId, DynamiClippingPlaneState_e.Dragging);
                    break;
            }
        }

        #endregion

        #region 2D Symbols

        public unsafe SymbolLibrary2D CreateSymbolLibrary2D()
        {
            // Native handles are narrowed to Int32 to cross the internal constructor, then cast
            // back inside it.
            return new SymbolLibrary2D((Int32)Module1.GetModelWorld(m_pZKitModel), (Int32)Module1.GetModelScene(m_pZKitModel), (Int32)Module1.GetModelSceneContext(m_pZKitModel));
        }

        #endregion

        #region Redlines

        public unsafe RedlineLibrary CreateRedlineLibrary()
        {
            RedlineLibrary redlineLibrary = new RedlineLibrary();
            // The library is constructed first and bound to the model's native handles afterwards,
            // through Initialize.
            redlineLibrary.Initialize(Module1.GetModelWorld(m_pZKitModel), Module1.GetModelWindow(m_pZKitModel), Module1.GetModelScene(m_pZKitModel), Module1.GetModelSceneContext(m_pZKitModel));
            return redlineLibrary;
        }

        #endregion

        #region GridPlanes

        public unsafe void DetachGridPlane(GridPlane gridPlane)
        {
            // The indexer throws KeyNotFoundException for a plane that was never attached. The
            // container is detached from the scene before it is deleted, and the map entry is
            // removed last, so it survives if a native call throws.
            gll_gridlinecontainer_t gridlinecontainer = (gll_gridlinecontainer_t)m_gridPlaneIds[gridPlane];
            Module1.gll_detachscenecontext(gridlinecontainer, Module1.GetModelScene(m_pZKitModel), Module1.GetModelSceneContext(m_pZKitModel));
            Module1.gll_deletegridlinecontainer(gridlinecontainer);
            m_gridPlaneIds.Remove(gridPlane);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Both paths release the native model.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseNativeModel();
            }
            else
            {
                ReleaseNativeModel();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

    }
    public class SymbolLibrary2D : IDisposable
    {
        unsafe ZKitSymbolLibrary2D* m_pZKitSymbolLibrary2D;

        unsafe internal SymbolLibrary2D(Int32 worldId, Int32 sceneId, Int32 sceneContextId)
        {
            // This follows the same allocate-then-construct pattern as the other wrappers. The raw
            // block is freed only if the attach call throws.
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

        /// <summary>
        /// The library is cleared before its memory is freed, and the pointer is nulled so release
        /// happens once.
        /// </summary>
        unsafe void ReleaseSymbolLibrary()
        {
            ZKitSymbolLibrary2D* pZKitSymbolLibrary2D = m_pZKitSymbolLibrary2D;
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
            return Module1.GetSymbolEntryCount(m_pZKitSymbolLibrary2D);
        }

        public unsafe Int32 CreateMaterial()
        {
            return Module1.GetSymbolCount(m_pZKitSymbolLibrary2D);
        }

        public unsafe void SetMaterialColor(Int32 materialId, System.Drawing.Color materialColor)
        {
            // The colour channels are widened to UInt32 and passed in R, G, B, A order.
            Module1.SetSymbolBounds(m_pZKitSymbolLibrary2D, materialId, (UInt32)materialColor.R, (UInt32)materialColor.G, (UInt32)materialColor.B, (UInt32)materialColor.A);
        }

        public unsafe Int32 CreateSymbolInstance(Int32 templateId)
        {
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
            var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                return Module1.AddSymbolGlyph(m_pZKitSymbolLibrary2D, origin.X, origin.Y, (UInt32)bitmap.Width, (UInt32)bitmap.Height, (byte*)data.Scan0);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
        #region IDisposable Members

        /// <summary>
        /// Both paths end in ReleaseSymbolLibrary.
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
