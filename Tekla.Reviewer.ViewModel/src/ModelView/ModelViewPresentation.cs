using System;
using System.ComponentModel.Composition;

using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.GeometricModel;

/*
 * ViewModel for the current view/camera
 *
 * Supposed usage:
 * 
 * M: "Change" information to ViewModel, which updates UI
 * V: Listens to changes through Binding mechanism and updates itself.
 * VM: Is used by UI to set Camera values
 * 
 * */
namespace Tekla.Reviewer.ViewModel.ModelView
{
    /// <summary>
    /// Exported to MEF as its concrete type, so importers ask for ModelViewPresentation itself. It
    /// needs a Workspace import before any property is read.
    /// </summary>
    [Export(typeof(ModelViewPresentation))]
    public sealed class ModelViewPresentation : BindingSource, IPartImportsSatisfiedNotification
    {
        #region Public members

        /// <summary>
        /// MEF calls this once the Workspace import is set; subscribing earlier would dereference a
        /// null Workspace.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // The handler is never detached, so the workspace keeps this instance alive for as
            // long as the workspace lives.
            Workspace.Changed += UpdateModelAppearanceStatus;
        }

        #endregion

        #region View members

        #region Public properties

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        #region Camera

        // NOTE: Camera does not support changes of ProjectionType (Changes are not recorded as camera history).
        // => We must listen Changed event...
        public bool IsPerspective
        {
            get
            {
                // Reads the live camera on every get, so the value is correct even when the
                // projection is changed elsewhere.
                return (Workspace.Camera.ProjectionType == ProjectionType.Perspective);
            }

            set
            {
                // The current state is saved first so that the projection switch can be undone
                // through workspace history.
                if (Workspace.CanSave)
                {
                    Workspace.Save();
                }

                // NOTE: This is why we can't use binding to set camera view...
                Workspace.Camera.CopyFrom(new Tekla.BIM.UI.Wpf.Simple3DWorkspace.Camera(Workspace.Camera) { ProjectionType = value ? ProjectionType.Perspective : ProjectionType.Orthogonal });
            }
        }

        // NOTE: Camera does not support changes of ProjectionType (Changes are not recorded as camera history).
        // => We must listen Changed event...
        public bool IsOrthogonal
        {
            get
            {
                return (Workspace.Camera.ProjectionType == ProjectionType.Orthogonal);
            }

            // Setting false switches to perspective, so IsOrthogonal and IsPerspective always stay
            // opposite values.
            set
            {
                if (Workspace.CanSave)
                {
                    Workspace.Save();
                }

                // NOTE: This is why we can't use binding to set camera view...
                Workspace.Camera.CopyFrom(new Tekla.BIM.UI.Wpf.Simple3DWorkspace.Camera(Workspace.Camera) { ProjectionType = value ? ProjectionType.Orthogonal : ProjectionType.Perspective });
            }
        }

        #endregion

        #region View style

        public bool IsSolid
        {
            get
            {
                return (Workspace.PresentationStyle.NormalObjects == ReferenceObjectState.Solid);
            }

            set
            {
                // The four styles form one exclusive group; setting false falls back to another
                // style rather than leaving none active.
                if (value)
                {
                    // NOTE: This is why we can't use binding to set camera view...
                    Workspace.PresentationStyle.CopyFrom(new Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.PresentationStyle(Workspace.PresentationStyle) { NormalObjects = ReferenceObjectState.Solid, SelectedObjects = ReferenceObjectState.SolidSelected, HighlightedObjects = ReferenceObjectState.SolidHighlighted, HighlightedSelectedObjects = ReferenceObjectState.SelectedHighlighted });

                    // All three flags are raised because turning one style on turns the other two
                    // off.
                    RaisePropertyChanged("IsSolid", "IsTransparent", "IsWireframe");
                }
                else
                {
                    // Clearing solid selects transparent, while clearing transparent or wireframe
                    // selects solid; this keeps one style active without looping.
                    IsTransparent = true;
                }
            }
        }

        public bool IsTransparent
        {
            get
            {
                return (Workspace.PresentationStyle.NormalObjects == ReferenceObjectState.Transparent);
            }
            set
            {
                if (value)
                {
                    // NOTE: This is why we can't use binding to set camera view...
                    Workspace.PresentationStyle.CopyFrom(new Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.PresentationStyle(Workspace.PresentationStyle) { NormalObjects = ReferenceObjectState.Transparent, SelectedObjects = ReferenceObjectState.TransparentSelected, HighlightedObjects = ReferenceObjectState.TransparentHighlighted, HighlightedSelectedObjects = ReferenceObjectState.TransparentSelectedHighlighted });

                    RaisePropertyChanged("IsSolid", "IsTransparent", "IsWireframe");
                }
                else
                {
                    IsSolid = true;
                }
            }
        }

        public bool IsWireframe
        {
            get
            {
                return (Workspace.PresentationStyle.NormalObjects == ReferenceObjectState.Wireframe);
            }
            set
            {
                if (value)
                {
                    // Each object state (normal, selected, highlighted, selected and highlighted)
                    // is given its wireframe variant so that selection stays visible.
                    Workspace.PresentationStyle.CopyFrom(new Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.PresentationStyle(Workspace.PresentationStyle) { NormalObjects = ReferenceObjectState.Wireframe, SelectedObjects = ReferenceObjectState.WireframeSelected, HighlightedObjects = ReferenceObjectState.WireframeHighlighted, HighlightedSelectedObjects = ReferenceObjectState.WireframeSelectedHighlighted });

                    RaisePropertyChanged("IsSolid", "IsTransparent", "IsWireframe");
                }
                else
                {
                    IsSolid = true;
                }
            }
        }

        public bool IsGhost
        {
            get
            {
                return (Workspace.PresentationStyle.HiddenObjects == ReferenceObjectState.TransparencyGhostsSelected);
            }
            set
            {
                // Only HiddenObjects changes; the solid, transparent or wireframe style of visible
                // objects is copied unchanged.
                Workspace.PresentationStyle.CopyFrom(new Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.PresentationStyle(Workspace.PresentationStyle) { HiddenObjects = value ? ReferenceObjectState.TransparencyGhostsSelected : ReferenceObjectState.Ghost });

                RaisePropertyChanged("IsGhost");
            }
        }

        #endregion

        private bool isFullScreen = false;
        public bool IsFullScreen
        {
            get
            {
                return isFullScreen;
            }
            set
            {
                // Notifies only on a real change; the flag only records state, and entering or
                // leaving full screen goes through the request events.
                if (isFullScreen != value)
                {
                    isFullScreen = value;
                    RaisePropertyChanged("IsFullScreen");
                }
            }
        }

        public float Transparency
        {
            get
            {
                return Workspace.TransparencyLevel;
            }
            set
            {
                // Equals compares the exact float, so any difference, however small, applies the
                // new level again.
                if (!(Workspace.TransparencyLevel.Equals(value)))
                {
                    Workspace.TransparencyLevel = value;
                    // A level below 1.0 switches to wireframe and 1.0 or above switches to solid.
                    // For example, 0.5 gives wireframe and 1.0 gives solid.
                    if (value < 1.0f)
                    {
                        IsWireframe = true;
                    }
                    else
                    {
                        IsSolid = true;
                    }

                    // The style setters already raise their own notifications; this one covers
                    // only the level itself.
                    RaisePropertyChanged("Transparency");
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Request for entering full screen mode.
        /// </summary>
        public event EventHandler EnterFullScreenRequested;

        /// <summary>
        /// Request for leaving full screen mode.
        /// </summary>
        public event EventHandler ExitFullScreenRequested;

        #endregion

        #region Methods

        public void EnterFullScreen()
        {
            // Raise is an extension method; a view that handles full screen must subscribe, or the
            // request does nothing.
            EnterFullScreenRequested.Raise(this, new EventArgs());
        }

        public void ExitFullScreen()
        {
            ExitFullScreenRequested.Raise(this, new EventArgs());
        }

        #endregion

        #endregion

        #region Private members

        /// <summary>
        /// Holds the last projection that was reported, so camera changes that keep the projection
        /// raise no notification. It starts as Perspective, so a first orthogonal camera counts as
        /// a change.
        /// </summary>
        private ProjectionType projectionType = ProjectionType.Perspective;


        /// <summary>
        /// Updates aspects of current view that depend on state that can be changed without active user
        /// interaction.
        /// </summary>
        /// <param name="sender">source instance</param>
        /// <param name="e">information about changes</param>
        private void UpdateModelAppearanceStatus(object sender, ChangedEventArgs e)
        {
            // Undo and redo can restore camera, style and transparency at once, so every dependent
            // property is raised.
            if (e is HistoryChangedEventArgs)
            {
                RaisePropertyChanged("IsOrthogonal", "IsPerspective");
                RaisePropertyChanged("IsSolid", "IsTransparent", "IsWireframe", "IsGhost");
                RaisePropertyChanged("Transparency");
            }
            else if (e is CameraChangedEventArgs)
            {
                // NOTE: Presentation style may change view type => update it when camera is changed.

                ProjectionType newProjectionType = Workspace.Camera.ProjectionType;
                // Camera events fire for every move; the projection is compared first so bindings
                // are not flooded.
                if (projectionType != newProjectionType)
                {
                    projectionType = newProjectionType;
                    RaisePropertyChanged("IsOrthogonal", "IsPerspective");
                }
            }
            else if (e is PresentationStyleChangedEventArgs)
            {
                // A style change can come from outside this class, so the bindings are refreshed
                // here as well.
                RaisePropertyChanged("IsSolid", "IsTransparent", "IsWireframe", "IsGhost");
            }
        }

        #endregion
    }
}
