/*
 * Hosts the 3D model workspace in a WPF control and stands in for it as IWorkspace, IModelView and
 * IUndo. CreateDefaultView builds a Workspace from the injected custom behaviors plus the standard
 * ones, with a custom highlight in the standard highlight's place, and DeleteDefaultView disposes
 * it. Every workspace member forwards to that workspace while it exists and to
 * DefaultWorkspace.Instance otherwise. OnApplyTemplate wires the parent window, the overlay
 * window, the joystick buttons and full-screen navigation keys from named template parts. Dropped
 * model files go to ModelList and BCF files to NotePackaging.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.WPF;
using Tekla.Bcf;
using Tekla.Reviewer.Resources;
using Tekla.Reviewer.ViewModel.KeyboardShortcuts;
using Tekla.Reviewer.ViewModel.ModelView;
using Tekla.Reviewer.ViewModel.Notes;
using Tekla.Reviewer.ViewModel.ProjectWorkspace;
using Tekla.Undo;
using Tekla.WPF.Controls;
using Tekla.Reviewer.ViewModel.Models;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Settings;
using Tekla.Reviewer.ViewModel.Snapshots;
using Tekla.WPF;
using IWorkspace=Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.IWorkspace;
using IWorkspaceBehaviors = Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.IWorkspaceBehaviors;

using System.ComponentModel.Composition;

namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
    /// <summary>
    /// Exported under three contracts, so importers of IModelView, ModelView or IWorkspace are all
    /// served by this class.
    /// </summary>
    [Export(typeof(IModelView))]
    [Export(typeof(ModelView))]
    [Export(typeof(IWorkspace))]
    internal class ModelView : Control, IModelView, IWorkspace, IUndo
    {
        /// <summary>
        /// Re-raised from the target workspace with this control as sender; nothing is raised while
        /// no target workspace exists.
        /// </summary>
        public event EventHandler<ChangedEventArgs> Changed;
        public static readonly DependencyProperty Viewport3DProperty;
        /// <summary>
        /// Each read-only property is set privately through its key, while outside code sees only
        /// the public DependencyProperty field.
        /// </summary>
        private static readonly DependencyPropertyKey Viewport3DPropertyKey;
        public static readonly DependencyProperty PreviewProperty;
        private static readonly DependencyPropertyKey PreviewPropertyKey;
        public static readonly DependencyProperty OriginalPreviewProperty;
        private static readonly DependencyPropertyKey OriginalPreviewPropertyKey;
        /// <summary>
        /// The workspace made by CreateDefaultView, null before it and after DeleteDefaultView. It
        /// is assigned only through TargetWorkspace so that the Changed subscription moves with it.
        /// </summary>
        private Workspace targetWorkspace;
        /// <summary>
        /// Window taken from the PART_AirspaceRepair template part; the workspace manipulator takes
        /// its input from it.
        /// </summary>
        private Window transparentWindow;


        /// <summary>
        /// Keys are registered first because the public DependencyProperty fields are read from
        /// them. The style key override makes the default template be looked up by the ModelView
        /// type.
        /// </summary>
        static ModelView()
        {
            Viewport3DPropertyKey = DependencyProperty.RegisterReadOnly("Viewport3D", typeof(object), typeof(ModelView), new PropertyMetadata());
            PreviewPropertyKey = DependencyProperty.RegisterReadOnly("Preview", typeof(BitmapSource), typeof(ModelView), new PropertyMetadata());
            OriginalPreviewPropertyKey = DependencyProperty.RegisterReadOnly("OriginalPreview", typeof(BitmapSource), typeof(ModelView), new PropertyMetadata());
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModelView),
            new FrameworkPropertyMetadata(typeof(ModelView)));
            Viewport3DProperty = Viewport3DPropertyKey.DependencyProperty;
            PreviewProperty = PreviewPropertyKey.DependencyProperty;
            OriginalPreviewProperty = OriginalPreviewPropertyKey.DependencyProperty;
}

        [Import(typeof(WorkspaceView))]
        public WorkspaceView WorkspaceView { get; set; }

        [ImportMany(typeof(IBehavior))]
        public IEnumerable<IBehavior> CustomBehaviors { private get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { private get; set; }

        [Import(typeof(ModelList))]
        public ModelList ModelList { get; set; }

        [Import(typeof(IRightPanel))]
        public IRightPanel RightPanel { private get; set; }

        [Import(typeof(NotePackaging))]
        public NotePackaging NotePackaging { private get; set; }

        [Import(typeof(IImporting))]
        public IImporting Importer { get; set; }

        [Import(typeof(IProjects))]
        public IProjects Projects { get; set; }

        [Import(typeof(NavigationMode))]
        public NavigationMode NavigationMode { private get; set; }

        [Import(typeof(IKeyboardShortcutManager))]
        public IKeyboardShortcutManager KeyboardShortcutManager { get; set; }

        [Import(typeof(ModelViewPresentation))]
        public ModelViewPresentation ModelViewPresentation { private get; set; }

        [Import(typeof(ViewManagement))]
        public ViewManagement ViewManagement { private get; set; }

        [Import(typeof(ApplicationSettings))]
        public ApplicationSettings ApplicationSettings { private get; set; }

        /// <summary>
        /// Typed as object because it holds whatever workspace.Viewport3D is; the window-state
        /// handler checks whether it is an HwndHost.
        /// </summary>
        public object Viewport3D
        {
            get { return GetValue(Viewport3DProperty); }
            private set { SetValue(Viewport3DPropertyKey, value); }
        }

        public BitmapSource Preview
        {
            get { return (BitmapSource)GetValue(PreviewProperty); }
            private set { SetValue(PreviewPropertyKey, value); }
        }

        public BitmapSource OriginalPreview
        {
            get { return (BitmapSource)GetValue(OriginalPreviewProperty); }
            private set { SetValue(OriginalPreviewPropertyKey, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Everything below needs a parent Window: without one, no handlers, buttons or
            // shortcuts are wired.
            Window parent = this.FindParent<Window>();

            if (parent != null)
            {
                // After the window is minimized, maximized or restored, a hosted native viewport
                // is told to update its window position so it stays in line with the WPF layout.
                parent.StateChanged += (param0, param1) =>
                    {
                        if (TargetWorkspace != null && TargetWorkspace.Viewport3D is System.Windows.Interop.HwndHost)
                        {
                            var hostedControl = (System.Windows.Interop.HwndHost)TargetWorkspace.Viewport3D;
                            hostedControl.UpdateWindowPos();
                        }
                    };

                // If the overlay part is missing, transparentWindow stays null and
                // CreateDefaultView does not attach input.
                var airspaceRepairElem = Template.FindName("PART_AirspaceRepair", this) as AirspaceRepair;
                if (airspaceRepairElem != null && airspaceRepairElem.TransparentWindow != null)
                {
                    transparentWindow = airspaceRepairElem.TransparentWindow;
                    // Input is attached only after the overlay window has loaded; see
                    // TransparentWindowLoaded.
                    transparentWindow.Loaded += TransparentWindowLoaded;
                }

                // Initialize Pan Button
                var panJoystick = Template.FindName("PanButton", this) as PanJoystickButton;
                if (panJoystick != null)
                {
                    // The pan and zoom joysticks get the same services injected into this control;
                    // a missing part is skipped.
                    panJoystick.KeyboardShortcutManager = KeyboardShortcutManager;
                    panJoystick.ModelViewPresentation = ModelViewPresentation;
                    panJoystick.ViewManagement = ViewManagement;
                }

                // Initialize Zoom Button
                var zoomJoystick = Template.FindName("ZoomButton", this) as ZoomJoystickButton;
                if (zoomJoystick != null) {
                    zoomJoystick.KeyboardShortcutManager = KeyboardShortcutManager;
                    zoomJoystick.ModelViewPresentation = ModelViewPresentation;
                    zoomJoystick.ViewManagement = ViewManagement;
                }


                // Navigation switching
                var toggleRotateNavigation = Template.FindName("ToggleRotateNavigation", this) as RadioButton;
                var togglePanNavigation = Template.FindName("TogglePanNavigation", this) as RadioButton;
                var toggleWalkNavigation = Template.FindName("ToggleWalkNavigation", this) as RadioButton;
                var toggleTurnHeadNavigation = Template.FindName("ToggleTurnHeadNavigation", this) as RadioButton;

                // Shortcuts are registered only when all four radio buttons exist in the template.
                if (toggleRotateNavigation != null && togglePanNavigation != null &&
                    toggleWalkNavigation != null && toggleTurnHeadNavigation != null)
                {
                    Dictionary<KeyboardShortcut, Action> shortcuts = new Dictionary<KeyboardShortcut, Action>
                    {
                        {new KeyboardShortcut(Key.U, ModifierKeys.None), () =>
                            {
                                // Each key only checks its radio button, and only in full screen;
                                // outside it, U, I, O and P do nothing here.
                                if (!ModelViewPresentation.IsFullScreen)
                                    return;
                                toggleRotateNavigation.IsChecked = true;                                
                            }
                        },
                        {new KeyboardShortcut(Key.I, ModifierKeys.None), () => 
                            {
                                if (!ModelViewPresentation.IsFullScreen)
                                    return;
                                togglePanNavigation.IsChecked = true;
                            }
                        },
                        {new KeyboardShortcut(Key.O, ModifierKeys.None), () => 
                            {
                                if (!ModelViewPresentation.IsFullScreen)
                                    return;
                                toggleWalkNavigation.IsChecked = true;
                            }
                        },
                        {new KeyboardShortcut(Key.P, ModifierKeys.None), () => 
                            {
                                if (!ModelViewPresentation.IsFullScreen)
                                    return;
                                toggleTurnHeadNavigation.IsChecked = true;                                
                            }
                        },                        
                    };
                    // Registered with this control as owner.
                    KeyboardShortcutManager.RegisterShortcuts(this, shortcuts);
                }              
            }
        }

        private void TransparentWindowLoaded(object sender, EventArgs e)
        {
            // Unhooked first so that a later Loaded does not attach the same window again.
            transparentWindow.Loaded -= TransparentWindowLoaded;

            // it avoids invalid handle exception when switched from 3D to 4D workspaces
            if (TargetWorkspace != null)
            {
                // If the workspace does not exist yet, CreateDefaultView attaches the window
                // instead, so either order ends with input attached.
                TargetWorkspace.Manipulator.AttachInputProvider(transparentWindow);
            }
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            // Copy is offered only when the main window allows drops and either every stream has a
            // supported model extension (Item2 is the name) or every stream (Item1) is a valid BCF
            // file; a mix of both is refused. An empty set satisfies All and so gets Copy.
            if (DataObjectHelper.IsDroppedDataSupported(e.Data) && Application.Current.MainWindow.AllowDrop)
            {
                var memoryStreams = DataObjectHelper.GetMemoryStreams(e.Data);
                if (memoryStreams.All(t => ModelFile.IsSupportedExtension(t.Item2)) || memoryStreams.All(t => BcfFile.IsValid(t.Item1)))
                    e.Effects = DragDropEffects.Copy;
                else
                    e.Effects = DragDropEffects.None;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            // Marked handled in every case so the drag event stops here.
            e.Handled = true;
        }

        protected override void OnPreviewDrop(DragEventArgs e)
        {
            
            if (DataObjectHelper.IsDroppedDataSupported(e.Data))
            {
                var memoryStreams = DataObjectHelper.GetMemoryStreams(e.Data);
                // Each model file name is imported once: for b\x.ifc then a\x.ifc, only the first
                // is passed to ModelList.
                if (memoryStreams.All(t => ModelFile.IsSupportedExtension(t.Item2)))
                {
                    List <string> inputNames = new List<string>();
                    foreach (var t in memoryStreams)
                    {
                        if (ModelFile.IsSupportedExtension(t.Item2) && !inputNames.Contains(Path.GetFileName(t.Item2)))
                        {
                            inputNames.Add(Path.GetFileName(t.Item2));
                            ModelList.ModelDroppedFromExternalSource(t.Item2, t.Item1);
                        }
                    }
                }
                // This check is separate from the model one, so a set that passes both goes to
                // both importers. BCF files are imported into the active project, once per file
                // name.
                if (memoryStreams.All(t => BcfFile.IsValid(t.Item1)))
                {
                    var  inputNames = new List<string> ();
                    foreach (var t in memoryStreams)
                    {
                        if ( !inputNames.Contains(Path.GetFileName(t.Item2)))
                        {
                            inputNames.Add(Path.GetFileName(t.Item2));
                            NotePackaging.TryImport(t.Item1, t.Item2, Projects.ActiveProject);
                        }
                    }
                }
            }
           
            e.Handled = true;

        }

        public void CreateDefaultView()
        {
            if (TargetWorkspace == null)
            {
                Workspace workspace = new Workspace();

                // Behaviors go in this order: the injected custom behaviors as one list, then the
                // standard list.
                workspace.Behaviors.Add(new BehaviorList(CustomBehaviors));

                BehaviorList standard = StandardBehaviors.Standard;

                //Replaced the standard behavior highlight with a custom highlight.
                CustomHighlight customHighlight = new CustomHighlight(ModelParts, ApplicationSettings);
                try
                {
                    // First throws when the standard list has no Highlight, and the catch then
                    // appends the custom highlight at the end. Otherwise the custom highlight
                    // takes the same index, so with the highlight at index 3 the custom one sits
                    // at 3 and the rest keep their order.
                    int indexOfStandardHighlight = standard.IndexOf(standard.OfType<Highlight>().First());
                    standard.RemoveAt(indexOfStandardHighlight);
                    standard.Insert(indexOfStandardHighlight, customHighlight);
                }
                catch (Exception)
                {
                    standard.Add(customHighlight);
                }
                  

                workspace.Behaviors.Add(standard);

                // it avoids invalid handle exception when switched from 3D to 4D workspaces
                if (transparentWindow != null)
                {
                    workspace.Manipulator.AttachInputProvider(transparentWindow);
                    // Navigation is reset to Rotate only when input is attached here.
                    NavigationMode.CurrentMode = global::Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.NavigationModes.Rotate;
                }
                // The template gets the viewport first, and the TargetWorkspace setter then
                // subscribes to the new workspace's Changed.
                Viewport3D = workspace.Viewport3D;
                TargetWorkspace = workspace;

                // Lets the shortcut manager handle keys for the new workspace's element as well.
                KeyboardShortcutManager.RegisterFrameworkElement(TargetWorkspace.FrameworkElement);
            }
        }

        public void DeleteDefaultView()
        {
            if (TargetWorkspace != null)
            {
                // The viewport is cleared from the template before the workspace is disposed.
                // Setting TargetWorkspace to null removes the Changed handler, and members fall
                // back to DefaultWorkspace.Instance.
                Viewport3D = null;
                TargetWorkspace.Dispose();
                TargetWorkspace = null;
            }
        }

        /// <summary>
        /// Every forwarding member below goes through here, so calls made before CreateDefaultView
        /// or after DeleteDefaultView reach DefaultWorkspace.Instance instead of failing on null.
        /// </summary>
        private IWorkspace Workspace
        {
            get
            {
                IWorkspace workspace = TargetWorkspace;
                return workspace ?? DefaultWorkspace.Instance;
            }
        }

        private Workspace TargetWorkspace
        {
            get { return targetWorkspace; }
            set
            {
                // Assigning the same workspace again is skipped, which avoids a double
                // subscription. Otherwise the handler moves from the old workspace to the new one.
                if (targetWorkspace != value)
                {
                    if (targetWorkspace != null)
                        targetWorkspace.Changed -= RaiseChanged;
                    
                    targetWorkspace = value;

                    if (targetWorkspace != null)
                        targetWorkspace.Changed += RaiseChanged;
                }
            }
        }

        public ICamera Camera
        {
            get { return Workspace.Camera; }
        }

        public IPicker Picker
        {
            get { return Workspace.Picker; }
        }

        public IPresentationStyle PresentationStyle
        {
            get { return Workspace.PresentationStyle; }
        }

        public IWorkspaceObjects Objects
        {
            get { return Workspace.Objects; }
        }

        public IWorkspaceMarkups Markups
        {
            get { return Workspace.Markups; }
        }

        public IWorkspaceGraphics Graphics
        {
            get { return Workspace.Graphics; }
        }

        public IWorkspaceManipulator Manipulator
        {
            get { return Workspace.Manipulator; }
        }

        public IWorkspaceBehaviors Behaviors
        {
            get { return Workspace.Behaviors; }
        }

        public float TransparencyLevel
        {
            get { return Workspace.TransparencyLevel; }
            // With no target workspace, the value is written to the shared default instance.
            set { Workspace.TransparencyLevel = value; }
        }

        public IWorkspaceGrids Grids
        {
            get { return Workspace.Grids; }
        }

        public IWorkspaceClipPlanes ClipPlanes
        {
            get { return Workspace.ClipPlanes; }
        }

        public bool CanUndo
        {
            get { return Workspace.CanUndo; }
        }

        public bool CanRedo
        {
            get { return Workspace.CanRedo; }
        }

        public bool CanSave
        {
            get { return Workspace.CanSave; }
        }

        public bool HasChanged
        {
            get { return Workspace.HasChanged; }
            // Like the undo members below, this reads and writes the current target or the default
            // instance, with nothing kept in this control.
            set { Workspace.HasChanged = value; }
        }

        public void Undo()
        {
            Workspace.Undo();
        }

        public void Redo()
        {
            Workspace.Redo();
        }

        public void Save()
        {
            Workspace.Save();
        }

        public void TrimUndoHistory(int maximumUndoHistoryLength)
        {
            Workspace.TrimUndoHistory(maximumUndoHistoryLength);
        }

        public void DiscardUndoHistory(int stepsInPast, int stepsInFuture)
        {
            Workspace.DiscardUndoHistory(stepsInPast, stepsInFuture);
        }

        public Bitmap RenderToBitmap(System.Drawing.Size size, ICamera camera)
        {
            return Workspace.RenderToBitmap(size, camera);
        }

        /// <summary>
        /// The action runs under the workspace's own change suppression; this control adds nothing
        /// around it.
        /// </summary>
        public void SuppressChanges(Action action)
        {
            Workspace.SuppressChanges(action);
        }

        /// <summary>
        /// Swaps the sender for this control so subscribers never see the inner workspace; the
        /// arguments pass through unchanged.
        /// </summary>
        private void RaiseChanged(object sender, ChangedEventArgs eventArgs)
        {
            Changed.Raise(this, eventArgs);
        }
    }
}
