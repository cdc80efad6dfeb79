/*
 * Builds a 3D workspace around one shared View: an OpenGL viewport, a bitmap renderer, and camera,
 * picker, object, markup, graphics, clip plane, grid and manipulator components. Component Changed
 * events pass through RaiseChanged, which usually sets HasChanged and re-raises them on the
 * workspace unless a SuppressChanges action is running. Undo history is two stacks of
 * WorkspaceSnapshot: Save pushes the current state, while Undo and Redo move snapshots between the
 * stacks and apply them with notifications muted. A per-state colour table goes to the View at
 * construction, and the TransparencyLevel setter then gives four of those states new settings from
 * one value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.Wpf;
using Tekla.Undo;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// The workspace creates the View, viewport and renderer itself and releases them in Dispose;
    /// its components are exposed to callers only through their interfaces.
    /// </summary>
    public class Workspace : IWorkspace, IUndo, IDisposable
    {
        /// <summary>
        /// History length passed to Trim on every Save.
        /// </summary>
        private const int UndoHistoryLength = 100;

        /// <summary>
        /// Bounds checked by the TransparencyLevel setter; values outside 0.20 to 1.00 are ignored
        /// rather than clamped.
        /// </summary>
        private const float MinimumTransparencyLevel = 0.20f;
        private const float MaximumTransparencyLevel = 1.00f;

        /// <summary>
        /// Snapshots that Undo pops; Save and Redo push onto it, each recording the state current
        /// at that moment.
        /// </summary>
        private readonly Stack<WorkspaceSnapshot> past = new Stack<WorkspaceSnapshot>();
        /// <summary>
        /// Snapshots that Redo pops; Undo pushes onto it and Save clears it, so a new Save ends any
        /// redo chain.
        /// </summary>
        private readonly Stack<WorkspaceSnapshot> future = new Stack<WorkspaceSnapshot>();
        private readonly View view;
        private readonly BitmapRenderer bitmapRenderer;
        /// <summary>
        /// True only while a SuppressChanges action runs; RaiseChanged drops every event then and
        /// CanSave reports false.
        /// </summary>
        private bool suppressChangeNotifications;
        /// <summary>
        /// Backing value for TransparencyLevel; it holds the default zero until the constructor
        /// sets 1.0 through the property.
        /// </summary>
        private float transparencyLevel;
        /// <summary>
        /// Per-state colour settings handed to the View constructor, three customizations per
        /// state. SelectionTargetUnknown, SelectionTargetPart, SelectionTargetCutting and
        /// SelectionContextLocked are passed new settings by the TransparencyLevel setter, which
        /// the constructor calls, so their entries here are followed at once by setter-computed
        /// ones.
        /// </summary>
        private readonly Dictionary<ReferenceObjectState, ColorPresentationSettings> colorPresentationCustomizations
            = new Dictionary<ReferenceObjectState, ColorPresentationSettings>
            {
                {
                    ReferenceObjectState.Default, new ColorPresentationSettings(
                        new ColorPresentationOriginal(),
                        new ColorPresentationOriginal(),
                        new ColorPresentationOriginal())
                },
                {
                    ReferenceObjectState.Selected, new ColorPresentationSettings(
                        new ColorPresentationOriginal(),
                        new ColorPresentationFixed(Color.Yellow),
                        new ColorPresentationFixed(Color.Yellow))
                },
                {
                    ReferenceObjectState.Locked, new ColorPresentationSettings(
                        new ColorPresentationOriginal(),
                        new ColorPresentationFixed(Color.Magenta),
                        new ColorPresentationFixed(Color.Magenta))
                },

                {
                    ReferenceObjectState.SelectionRoot, new ColorPresentationSettings(
                        new ColorPresentationOriginal(),
                        new ColorPresentationFixed(Color.Yellow),
                        new ColorPresentationFixed(Color.Yellow))
                },

                {
                    ReferenceObjectState.SelectionRootSelected, new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.4f)),
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.4f)),
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.4f)))
                },

                {
                    ReferenceObjectState.SelectionRootLocked, new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.4f)),
                        new ColorPresentationFixed(Color.Yellow),
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.4f)))
                },

                {
                    ReferenceObjectState.SelectionRootAnchored, new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.7f)),
                        new ColorPresentationFixed(Color.Magenta),
                        new ColorPresentationOriginal())
                },

                {
                    ReferenceObjectState.SelectionRootAnchoredSelected, new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.7f)),
                        new ColorPresentationFixed(Color.Yellow),
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.4f)))
                },

                {
                    ReferenceObjectState.SelectionTargetUnknown, new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.02f)),
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.05f)),
                        new ColorPresentationFixed(Color.FromArgb(0, 0, 0, 0)))
                },

                {
                    ReferenceObjectState.SelectionTargetPart, new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.02f)),
                        new ColorPresentationFixed(Color.Yellow),
                        new ColorPresentationFixed(Color.FromArgb(0, 0, 0, 0)))
                },

                {
                    ReferenceObjectState.SelectionTargetCutting, new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.7f)),
                        new ColorPresentationOriginal(),
                        new ColorPresentationOriginal())
                },

                {
                    ReferenceObjectState.SelectionContextLocked, new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.7f)),
                        new ColorPresentationOriginal(),
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(0.4f)))
                },

                {
                    ReferenceObjectState.SelectionContextPrimary, new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            new ColorAdjustment(0f, 1f, 0f, 0f)),
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            new ColorAdjustment(0.02f, 1f, 0.05f, 0f)),
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            new ColorAdjustment(0f, 1f, 0f, 0f)))
                },

                {
                    ReferenceObjectState.SelectionContextSecondary, new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            new ColorAdjustment(0f, 1f, 0f, 0f)),
                        new ColorPresentationByAdjustment(
                            new ColorAdjustment(0f, 1f, 0f, 0f),
                            new ColorAdjustment(0f, 1f, 0f, 0f)),
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            new ColorAdjustment(0f, 1f, 0f, 0f)))
                },
            };

        public Workspace()
        {
            // The View comes first because the viewport, the renderer and every component are
            // built on it or on its ViewBinding.
            view = new View(colorPresentationCustomizations);

            // Viewport3D must exist before the components, since the camera and picker take it as
            // an argument.
            Viewport3D = new ViewportOpenGL(view.ViewBinding) { PartialScreenRefresh = false };

            // The components are kept in locals of their own types too: the constructors below take
            // those types, and only they raise Changed.
            WorkspaceCamera camera;
            WorkspacePicker picker;
            WorkspacePresentationStyle presentationStyle;
            WorkspaceObjects objects;
            WorkspaceMarkups markups;
            WorkspaceGraphics graphics;
            WorkspaceClipPlanes clipPlanes;
            WorkspaceGrids grids;
            WorkspaceManipulator manipulator;
            // Order matters: camera precedes picker and manipulator, presentationStyle precedes
            // objects, markups, clip planes and grids, and the manipulator is last because it
            // takes the picker, markups, clip planes, grids and behaviors built before it. The
            // picker and manipulator also receive this workspace.
            Camera = camera = new WorkspaceCamera(view, Viewport3D);
            Picker = picker = new WorkspacePicker(view, Viewport3D, camera, this);
            PresentationStyle = presentationStyle = new WorkspacePresentationStyle();
            Objects = objects = new WorkspaceObjects(view, presentationStyle);
            Markups = markups = new WorkspaceMarkups(view, presentationStyle);
            Graphics = graphics = new WorkspaceGraphics(view);
            ClipPlanes = clipPlanes = new WorkspaceClipPlanes(view, presentationStyle);
            Grids = grids = new WorkspaceGrids(view, presentationStyle);
            // Behaviors is built before the manipulator that needs it, but only assigned to the
            // Behaviors property after the subscriptions and the renderer.
            var workspaceBehaviors = new WorkspaceBehaviors(this);
            Manipulator = manipulator = new WorkspaceManipulator(view, camera, picker, markups, clipPlanes, grids, workspaceBehaviors, this);
            // Every subscribed component's Changed goes through RaiseChanged so suppression and
            // HasChanged apply uniformly; the picker and behaviors are not subscribed here.
            camera.Changed += (s, e) => RaiseChanged(e);
            presentationStyle.Changed += (s, e) => RaiseChanged(e);
            objects.Changed += (s, e) => RaiseChanged(e);
            markups.Changed += (s, e) => RaiseChanged(e);
            graphics.Changed += (s, e) => RaiseChanged(e);
            clipPlanes.Changed += (s, e) => RaiseChanged(e);
            manipulator.Changed += (s, e) => RaiseChanged(e);
            grids.Changed += (s, e) => RaiseChanged(e);

            // The renderer is built on the same ViewBinding as the viewport, so it draws the same
            // view content.
            bitmapRenderer = new BitmapRenderer(view.ViewBinding);
            Behaviors = workspaceBehaviors;
            // Setting 1.0 through the property rather than the field also sends the four
            // transparency-dependent state presentations to the View.
            TransparencyLevel = 1.0f;
        }

        /// <summary>
        /// Empties both history stacks and every component, cancels picking and detaches
        /// manipulator input before releasing the renderer, viewport and view.
        /// </summary>
        public void Dispose()
        {
            // Clear containers in the current 3d view
            past.Clear();
            future.Clear();
            Grids.Clear();
            Picker.Cancel();
            ClipPlanes.Clear();
            Markups.Clear();
            Graphics.Clear(); ;
            Objects.Clear();
            Manipulator.DeattachInputProvider();

            // Renderer and viewport are released before the view whose ViewBinding they were
            // created from.
            bitmapRenderer.Dispose();
            ((IDisposable)Viewport3D).Dispose();
            view.Dispose();
        }

        /// <summary>
        /// Restores the snapshot on top of past. The current state is pushed onto future first so
        /// Redo can return to it; an empty past throws InvalidOperationException, so callers should
        /// check CanUndo.
        /// </summary>
        public void Undo()
        {
            if (!CanUndo)
            {
                throw new InvalidOperationException();
            }

            future.Push(new WorkspaceSnapshot(this));

            // Applying runs with notifications muted, so component Changed events raised while the
            // snapshot is applied neither reach listeners nor set HasChanged.
            SuppressChanges(() => past.Pop().Apply(this));
            // A single HistoryChangedEventArgs is raised afterwards instead; RaiseChanged does not
            // set HasChanged for this type.
            RaiseChanged(new HistoryChangedEventArgs());
        }

        /// <summary>
        /// Mirror of Undo: the current state goes onto past, the top of future is applied with
        /// notifications muted, then one history event is raised. An empty future throws
        /// InvalidOperationException.
        /// </summary>
        public void Redo()
        {
            if (!CanRedo)
            {
                throw new InvalidOperationException();
            }

            past.Push(new WorkspaceSnapshot(this));

            SuppressChanges(() => future.Pop().Apply(this));
            RaiseChanged(new HistoryChangedEventArgs());
        }

        /// <summary>
        /// Records the current state as an undo point, clears future so no Redo remains, and resets
        /// HasChanged so later component events mark new edits. For example Save, edit, Undo: the
        /// edited state is pushed onto future and the snapshot taken by Save is applied.
        /// </summary>
        public void Save()
        {
            past.Push(new WorkspaceSnapshot(this));
            // Trim runs on every Save; future needs no trim because it is cleared next.
            past.Trim(UndoHistoryLength);
            future.Clear();
            HasChanged = false;
        }

        /// <summary>
        /// Passes one limit to Trim for both stacks; unlike Save it leaves HasChanged and the redo
        /// stack's existence alone.
        /// </summary>
        public void TrimUndoHistory(int maximumUndoHistoryLength)
        {
            past.Trim(maximumUndoHistoryLength);
            future.Trim(maximumUndoHistoryLength);
        }

        /// <summary>
        /// Passes separate counts to Discard for past and future, so callers can drop steps on each
        /// side independently.
        /// </summary>
        public void DiscardUndoHistory(int stepsInPast, int stepsInFuture)
        {
            past.Discard(stepsInPast);
            future.Discard(stepsInFuture);
        }

        /// <summary>
        /// Renders from the live camera or a given one. An invalid size throws before the try; any
        /// failure inside it is logged and yields null, so callers must handle a null result.
        /// </summary>
        public System.Drawing.Bitmap RenderToBitmap(System.Drawing.Size size, ICamera camera = null)
        {
            if (size.Width < 1 || size.Height < 1)
            {
                throw new ArgumentException("size");
            }

            try
            {
                // BitmapRenderer only works with width & height multiples of 32
                bitmapRenderer.Width = (int)Math.Ceiling(size.Width / 32.0) * 32;
                // Worked case for both dimensions: width 100 gives Math.Ceiling(100 / 32.0) = 4,
                // so 128; width 64 stays 64.
                bitmapRenderer.Height = (int)Math.Ceiling(size.Height / 32.0) * 32;

                // With no camera given, the live camera's view scale is multiplied by the
                // manipulator's view width over the padded bitmap width, e.g. ViewSize.X 800 and
                // bitmap width 416 multiply ViewScale by about 1.92.
                if (camera == null)
                {
                    camera = Camera;
                    bitmapRenderer.CameraViewScale = Camera.ViewScale * Manipulator.ViewSize.X / bitmapRenderer.Width;
                }
                else
                {
                    // A given camera's view scale is used unchanged, with no width adjustment.
                    bitmapRenderer.CameraViewScale = camera.ViewScale;
                }

                bitmapRenderer.CameraLocation = camera.Location;
                bitmapRenderer.CameraDirection = camera.Direction;
                bitmapRenderer.CameraUpVector = camera.Up;
                bitmapRenderer.CameraViewAngle = camera.ViewAngle;
                // The camera's Orthographic projection maps to the renderer's Orthogonal value;
                // any other projection renders as Perspective.
                bitmapRenderer.ProjectionType = camera.ProjectionType == ProjectionType.Orthographic ? Tekla.ModelSharingFoundation.Data.ProjectionType.Orthogonal : Tekla.ModelSharingFoundation.Data.ProjectionType.Perspective;
                return bitmapRenderer.Render();
            }
            catch (Exception exception)
            {
                // The exception is swallowed after logging; the null return is the only failure
                // signal to the caller.
                DebugOutput.WriteLine(this, "Failed to render 3d view to bitmap: {0}", exception);
                return null;
            }
        }

        /// <summary>
        /// Runs action with RaiseChanged muted. A null action throws ArgumentNullException before
        /// the flag changes.
        /// </summary>
        public void SuppressChanges(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            suppressChangeNotifications = true;
            try
            {
                action();
            }
            finally
            {
                // The finally resets the flag even when action throws, so a failed snapshot apply
                // does not leave events muted.
                suppressChangeNotifications = false;
            }
        }

        /// <summary>
        /// Central relay for component and history events: drops everything while muted, otherwise
        /// marks HasChanged unless the event is a history or camera animation event, then raises
        /// Changed with the workspace as sender.
        /// </summary>
        private void RaiseChanged(ChangedEventArgs eventArgs)
        {
            if (suppressChangeNotifications)
            {
                return;
            }

            // History and camera animation events are excluded so undo, redo and animated camera
            // moves do not flag the workspace as modified.
            if (!(eventArgs is HistoryChangedEventArgs) && !(eventArgs is CameraAnimatedEventArgs))
            {
                HasChanged = true;
            }

            Changed.Raise(this, eventArgs);
        }

        public ICamera Camera { get;private set; }

        public IPicker Picker { get; private set; }

        public IPresentationStyle PresentationStyle { get; private set; }

        public IWorkspaceObjects Objects { get; private set; }

        public IWorkspaceMarkups Markups { get; private set; }

        public IWorkspaceGraphics Graphics { get; private set; }

        public IWorkspaceClipPlanes ClipPlanes { get; private set; }

        public IWorkspaceManipulator Manipulator { get; private set; }

        public IWorkspaceBehaviors Behaviors { get; private set; }

        public IWorkspaceGrids Grids { get; private set; }

        /// <summary>
        /// Set by RaiseChanged for ordinary events and cleared by Save; callers may also write it
        /// directly.
        /// </summary>
        public bool HasChanged { get; set; }

        public bool CanUndo
        {
            get { return past.Count > 0; }
        }

        public bool CanRedo
        {
            get { return future.Count > 0; }
        }

        /// <summary>
        /// False while a SuppressChanges action runs, for example while Undo or Redo applies a
        /// snapshot.
        /// </summary>
        public bool CanSave
        {
            get { return !suppressChangeNotifications; }
        }

        public IViewport3D Viewport3D
        {
            get;
            private set;
        }

        /// <summary>
        /// Exposes the viewport as a WPF element by casting Viewport3D.
        /// </summary>
        public FrameworkElement FrameworkElement
        {
            get { return (FrameworkElement)Viewport3D; }
        }

        /// <summary>
        /// Drives the presentation of four reference object states from one value. Out-of-range
        /// values, and calls with no view, are ignored without error and leave the stored level
        /// unchanged.
        /// </summary>
        public float TransparencyLevel
        {
            get
            {
                return transparencyLevel;
            }
            set
            {
                if (view == null
                    || value < MinimumTransparencyLevel
                    || value > MaximumTransparencyLevel)
                {
                    return;
                }

                // With MaximumTransparencyLevel 1.0 the first two values are value / 2: at 0.6
                // they are 0.3 and the third is 1.0 because 0.6 exceeds 0.5; at 0.4 all three are
                // 0.2.
                view.SetReferenceObjectStatePresentation(
                    ReferenceObjectState.SelectionTargetUnknown,
                    new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(MaximumTransparencyLevel / 2 * value)),
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(MaximumTransparencyLevel / 2 * value)),
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(value > MaximumTransparencyLevel / 2 ? MaximumTransparencyLevel : MaximumTransparencyLevel / 2 * value))));

                // Only the first customization follows the level, as value / 2; the other two stay
                // fixed yellow.
                view.SetReferenceObjectStatePresentation(
                    ReferenceObjectState.SelectionTargetPart,
                    new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(MaximumTransparencyLevel / 2 * value)),
                        new ColorPresentationFixed(Color.Yellow),
                        new ColorPresentationFixed(Color.Yellow)));

                ColorPresentationCustomization pres;
                // Above the midpoint 0.5 the third SelectionTargetCutting customization is fixed
                // magenta, at or below it the original colour; 1.0 gives magenta, 0.5 gives
                // original.
                if (value > MaximumTransparencyLevel / 2)
                {
                    pres = new ColorPresentationFixed(Color.Magenta);
                }
                else
                {
                    pres = new ColorPresentationOriginal();
                }

                // Here and for SelectionContextLocked the first customization uses value itself,
                // not half of it.
                view.SetReferenceObjectStatePresentation(
                    ReferenceObjectState.SelectionTargetCutting,
                    new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(value)),
                        new ColorPresentationOriginal(),
                        pres));

                view.SetReferenceObjectStatePresentation(
                    ReferenceObjectState.SelectionContextLocked,
                    new ColorPresentationSettings(
                        new ColorPresentationByAdjustment(
                            ColorAdjustment.PassThrough,
                            ColorAdjustment.FixedValue(value)),
                        new ColorPresentationOriginal(),
                        new ColorPresentationFixed(Color.Yellow)));

                // Stored only after all four states are sent, so the getter returns the last
                // accepted value.
                transparencyLevel = value;
            }
        }

        /// <summary>
        /// Raised through RaiseChanged for component and history events, and never while a
        /// SuppressChanges action runs.
        /// </summary>
        public event EventHandler<ChangedEventArgs> Changed;
    }
}
