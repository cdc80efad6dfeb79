/*
 * Wraps a native model and a picker attached to it, creating both in the constructor and freeing
 * both through Dispose. The other members read the model's world, window, scene and scene-context
 * handles and pass them to view bindings, 2D symbol libraries, redline libraries, or native
 * clipping-plane and grid-line calls. Grid planes are tracked in a dictionary that maps each plane
 * to a native container id, so they can be detached later. The model must exist before the picker
 * is attached, and it is freed after the picker.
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
    public partial class GeometricModel : IDisposable
    {
        /// <summary>
        /// Native model owned by this instance; it is set to null once released, so a later release
        /// skips it.
        /// </summary>
        unsafe ZKitModel* m_pZKitModel;
        /// <summary>
        /// Native picker attached to the model; it is created after the model and freed before it.
        /// </summary>
        unsafe ZKitPicker* m_pZKitPicker;
        /// <summary>
        /// Native grid-line container id for each attached grid plane, which DetachGridPlane looks
        /// up and then removes.
        /// </summary>
        Dictionary<GridPlane, int> m_gridPlaneIds;
        /// <summary>
        /// For each grid plane, a native id for each of its grid lines.
        /// </summary>
        Dictionary<GridPlane, Dictionary<GridLine, int>> m_gridLineIds;
        unsafe public GeometricModel()
        {
            // Raw memory is allocated first and the model is built into it; if building throws,
            // the finally block frees that memory because modelConstructed was never set.
            ZKitModel* modelMemory = (ZKitModel*)Module1.@new(2648ul);
            ZKitModel* pZKitModel;
            bool modelConstructed = false;
            try
            {
                // A null allocation leaves the model pointer null instead of building into it.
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

            // Same allocate-then-construct pattern as the model; the picker is attached to the
            // model just stored, so the model step must come first.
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

        unsafe void ReleaseNativeModel()
        {
            // The picker is released first because it is attached to the model. Each pointer is
            // disposed, its memory deleted and its field cleared, so a second call does nothing.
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
                // Each read builds a new ViewBinding from the model's four current handles.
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
            // Maps the managed state to its native counterpart; any other value makes no native
            // call.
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
            // The three handles are cast to Int32 before being passed to the library.
            return new SymbolLibrary2D((Int32)Module1.GetModelWorld(m_pZKitModel), (Int32)Module1.GetModelScene(m_pZKitModel), (Int32)Module1.GetModelSceneContext(m_pZKitModel));
        }

        #endregion

        #region Redlines

        public unsafe RedlineLibrary CreateRedlineLibrary()
        {
            RedlineLibrary redlineLibrary = new RedlineLibrary();
            // The library is initialized with the model's handles before it is returned.
            redlineLibrary.Initialize(Module1.GetModelWorld(m_pZKitModel), Module1.GetModelWindow(m_pZKitModel), Module1.GetModelScene(m_pZKitModel), Module1.GetModelSceneContext(m_pZKitModel));
            return redlineLibrary;
        }

        #endregion

        #region GridPlanes

        public unsafe void DetachGridPlane(GridPlane gridPlane)
        {
            // The indexer throws KeyNotFoundException for a plane that is not registered, before
            // any native call is made. The container is detached from the scene context before it
            // is deleted, and the dictionary entry is removed last.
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
            // GC.SuppressFinalize keeps the runtime from calling a finalizer for this object after
            // explicit disposal.
            GC.SuppressFinalize(this);
        }

        #endregion

    }
}
