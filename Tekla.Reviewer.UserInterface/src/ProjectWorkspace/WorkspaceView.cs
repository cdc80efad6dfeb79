/*
 * The main workspace control that sizes the view strip and the left and right side panels, enters
 * and leaves full-screen mode, and maps workspace keys to model-view commands. OnApplyTemplate
 * finds the template parts, reads the remembered sizes from WorkspaceViewSettings, and wires each
 * grip splitter: a short click toggles its area open or closed, while a drag only records the
 * resulting mode. Full screen maximizes the main window and collapses both panels while
 * remembering their modes and widths, so leaving it restores them. It is triggered by presentation
 * events, by F11, by command handlers and by Escape. OnApplyTemplate reads the imported settings,
 * so the imports must be satisfied before the template is applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.UserInterface.Shell;
using Tekla.Reviewer.ViewModel.KeyboardShortcuts;
using Tekla.Reviewer.ViewModel.ModelView;
using Tekla.Reviewer.ViewModel.ProjectWorkspace;
using Tekla.Reviewer.ViewModel.Settings;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.Reviewer.ViewModel.Snapshots;
using Tekla.WPF;
using Tekla.WPF.Composition;
using Tekla.WPF.Controls;

namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
    [Export(typeof(WorkspaceView))]
    [Export(typeof(IResetToDefault))]
    public class WorkspaceView : Control, IPartImportsSatisfiedNotification, IResetToDefault
    {
        static WorkspaceView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WorkspaceView),
                new FrameworkPropertyMetadata(typeof(WorkspaceView)));
        }

        /// <summary>
        /// A height of 30 is both the collapsed height of the view strip and the value that marks
        /// it as collapsed.
        /// </summary>
        private const int ViewStripMinHeight = 30;
        /// <summary>
        /// A minimum width of 0 is the closed width of a side panel.
        /// </summary>
        private const int LeftPanelMinWidth = 0;
        private const int RightPanelMinWidth = 0;
        private const int ViewStripDefaultHeight = 120;
        private const int LeftPanelDefaultWidth = 245;
        private const int RightPanelDefaultWidth = 442;
        /// <summary>
        /// If the pointer moves less than 10 device-independent units between press and release,
        /// the gesture counts as a click and toggles the area. Anything farther is treated as a
        /// drag.
        /// </summary>
        private const int OpenCloseClickThreshold = 10;
        private const string TransparencySliderControl = "TransparencySlider";

        private enum PanelMode { Closed, Open };
        /// <summary>
        /// The previous mode is what a panel was just before full screen hid it; the current mode
        /// follows clicks, drags and full-screen changes.
        /// </summary>
        private PanelMode leftPanelPreviousMode = PanelMode.Open;
        private PanelMode leftPanelCurrentMode = PanelMode.Open;
        private PanelMode rightPanelPreviousMode = PanelMode.Open;
        private PanelMode rightPanelCurrentMode = PanelMode.Open;
        private ColumnDefinition leftPanel;
        private ColumnDefinition rightPanel;
        private Slider sliderControl;
        private GridSplitter leftPanelGridSplitterGrip;
        private GridSplitter rightPanelGridSplitterGrip;
        /// <summary>
        /// The width to restore when a closed panel is reopened.
        /// </summary>
        private double leftPanelWidth;
        private double rightPanelWidth;
        /// <summary>
        /// The maximum width taken from the template, put back after MaxWidth is temporarily
        /// lowered to close the panel.
        /// </summary>
        private double leftPanelMaxWidth;
        private double rightPanelMaxWidth;
        /// <summary>
        /// The main window state before entering full screen, restored when it is left.
        /// </summary>
        private WindowState savedWindowState;

        [Import(typeof(ModelViewPresentation))]
        internal ModelViewPresentation ModelViewPresentation { get; set; }

        [Import(typeof(RightPanel))]
        internal RightPanel RightPanel { get; set; }

        [Import(typeof(ModelViewCommands))]
        public ModelViewCommands ModelViewCommands { get; set; }

        [Import(typeof(ITools))]
        public ITools Tools { private get; set; }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        [Import(typeof(IKeyboardShortcutManager))]
        public IKeyboardShortcutManager KeyboardShortcutManager { get; set; }

        [Import(typeof(MainWindowView))]
        internal MainWindowView MainWindowView { get; set; }

        [Import(typeof(ViewManagement))]
        internal ViewManagement ViewManagement { get; set; }

        [Import(typeof(WorkspaceViewSettings))]
        internal WorkspaceViewSettings WorkspaceViewSettings { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var viewStripGridSplitter = Template.FindName("PART_ViewStripGripSplitter", this) as GridSplitter;
            var viewStrip = Template.FindName("PART_ViewStripRow", this) as RowDefinition;
            leftPanel = Template.FindName("PART_LeftPanelColumn", this) as ColumnDefinition;
            leftPanelGridSplitterGrip = Template.FindName("PART_LeftGripSplitter", this) as GridSplitter;
            rightPanel = Template.FindName("PART_RightPanelColumn", this) as ColumnDefinition;
            rightPanelGridSplitterGrip = Template.FindName("PART_RightGripSplitter", this) as GridSplitter;
            sliderControl = Template.FindName(TransparencySliderControl, this) as Slider;

            // If any required part is missing, all sizing and wiring is skipped. The transparency
            // slider is optional.
            if (viewStripGridSplitter == null || viewStrip == null || leftPanelGridSplitterGrip == null || rightPanelGridSplitterGrip == null || leftPanel == null || rightPanel == null)
                return;

            // A saved height equal to the collapsed 30 would expand back to 30, so the default is
            // used instead. For example, a saved 30 gives an expanded height of 120, and a saved
            // 200 stays 200.
            var viewStripHeight = WorkspaceViewSettings.ViewStripHeight == ViewStripMinHeight ? ViewStripDefaultHeight : WorkspaceViewSettings.ViewStripHeight;
            SetViewStripOpenCloseBehavior(viewStripGridSplitter, viewStrip, viewStripHeight);

            // A saved width of 0 means the panel was closed, so the remembered width falls back to
            // 245 and the panel starts in Closed mode.
            leftPanelWidth = WorkspaceViewSettings.LeftPanelWidth != 0 ? WorkspaceViewSettings.LeftPanelWidth : LeftPanelDefaultWidth;
            leftPanelMaxWidth = leftPanel.MaxWidth;
            if (WorkspaceViewSettings.LeftPanelWidth.Equals(0))
            {
                leftPanelCurrentMode = PanelMode.Closed;
            }
            SetLeftPanelOpenCloseBehavior();

            // Same rule as the left panel, with a default width of 442.
            rightPanelWidth = WorkspaceViewSettings.RightPanelWidth != 0 ? WorkspaceViewSettings.RightPanelWidth : RightPanelDefaultWidth;
            rightPanelMaxWidth = rightPanel.MaxWidth;
            if (WorkspaceViewSettings.RightPanelWidth.Equals(0))
            {
                rightPanelCurrentMode = PanelMode.Closed;
            }
            SetRightPanelOpenCloseBehavior();
        }

        private void SetViewStripOpenCloseBehavior(GridSplitter viewStripGridSplitter, RowDefinition viewStrip, double viewStripHeight)
        {
            // Holds the pointer position captured at press time. The lambda captures it so the
            // release handler can measure the distance.
            var mouseUpPosition = new Point();
            viewStripGridSplitter.PreviewMouseDown += (s, e) =>
            {
                mouseUpPosition = e.GetPosition(this);
            };

            viewStripGridSplitter.PreviewMouseUp += (s, e) =>
            {
                var mouseDownPosition = e.GetPosition(this);
                if ((mouseUpPosition - mouseDownPosition).Length >= OpenCloseClickThreshold)
                {
                    return;
                }

                // Exact equality with 30 means the strip is collapsed, so it expands to the
                // remembered height. Otherwise the current height is remembered first and the
                // strip collapses. Example: at 180 a click stores 180 and sets 30; the next click
                // sets 180 again.
                if (viewStrip.Height.Value.Equals(ViewStripMinHeight))
                {
                    viewStrip.Height = new GridLength(viewStripHeight);
                }
                else
                {
                    viewStripHeight = viewStrip.Height.Value;
                    viewStrip.Height = new GridLength(ViewStripMinHeight);
                }
            };
        }

        private void SetLeftPanelOpenCloseBehavior()
        {
            var mouseUpPosition = new Point();
            leftPanelGridSplitterGrip.PreviewMouseDown += (s, e) =>
            {
                mouseUpPosition = e.GetPosition(this);
            };

            leftPanelGridSplitterGrip.PreviewMouseUp += (s, e) =>
            {
                var mouseDownPosition = e.GetPosition(this);
                // Passes the left panel's fields by ref, so ShowHidePanel updates this panel's
                // mode and remembered width.
                ShowHidePanel(mouseUpPosition, mouseDownPosition, leftPanel, ref leftPanelCurrentMode, ref leftPanelWidth, LeftPanelMinWidth, leftPanelMaxWidth);
            };
        }

        private void SetRightPanelOpenCloseBehavior()
        {
            var mouseUpPosition = new Point();
            rightPanelGridSplitterGrip.PreviewMouseDown += (s, e) =>
            {
                mouseUpPosition = e.GetPosition(this);
            };

            rightPanelGridSplitterGrip.PreviewMouseUp += (s, e) =>
            {
                var mouseDownPosition = e.GetPosition(this);
                ShowHidePanel(mouseUpPosition, mouseDownPosition, rightPanel, ref rightPanelCurrentMode, ref rightPanelWidth, RightPanelMinWidth, rightPanelMaxWidth);
            };
        }

        /// <summary>
        /// Toggles on a click. After a drag it only records whether the splitter left the panel at
        /// its minimum width. Example: a click on an open panel 300 wide stores 300 and closes it;
        /// the next click reopens it at 300.
        /// </summary>
        private void ShowHidePanel(Point mouseUpPosition, Point mouseDownPosition, ColumnDefinition panel, ref PanelMode panelCurrentMode, ref double panelWidth,
            int panelMinWidth, double panelMaxWidth)
        {
            if ((mouseUpPosition - mouseDownPosition).Length >= OpenCloseClickThreshold)
            {
                if (panel.Width.Value.Equals(panelMinWidth))
                {
                    panelCurrentMode = PanelMode.Closed;
                }
                else
                {
                    panelCurrentMode = PanelMode.Open;
                }
            }
            else
            {
                if (panel.Width.Value.Equals(panelMinWidth))
                {
                    panel.MaxWidth = panelMaxWidth;
                    panel.Width = new GridLength(panelWidth);
                    panelCurrentMode = PanelMode.Open;
                }
                else
                {
                    panelWidth = panel.Width.Value;
                    // MaxWidth is lowered to the minimum before Width is set and then raised back
                    // to the captured maximum, so the splitter can widen the panel again later.
                    panel.MaxWidth = panelMinWidth;
                    panel.Width = new GridLength(panelMinWidth);
                    panel.MaxWidth = panelMaxWidth;
                    panelCurrentMode = PanelMode.Closed;
                }
            }
        }

        /// <summary>
        /// Full-screen variant. Hiding saves the current mode as the previous mode and stores the
        /// width only if the panel was open, so a closed panel's remembered width is not
        /// overwritten with 0. Showing reopens the panel only if it was open before; a panel that
        /// was closed stays closed.
        /// </summary>
        private void ShowHidePanel(bool hide, ColumnDefinition panel, ref PanelMode panelPreviousMode, ref PanelMode panelCurrentMode, ref double panelWidth,
            int panelMinWidth, double panelMaxWidth)
        {
            if (hide)
            {
                panelPreviousMode = panelCurrentMode;
                if (panelPreviousMode == PanelMode.Open)
                {
                    panelWidth = panel.Width.Value;
                }
                panel.MaxWidth = panelMinWidth;
                panel.Width = new GridLength(panelMinWidth);
                panel.MaxWidth = panelMaxWidth;
                panelCurrentMode = PanelMode.Closed;
            }
            else
            {
                if (panelPreviousMode == PanelMode.Open)
                {
                    panel.MaxWidth = panelMaxWidth;
                    panel.Width = new GridLength(panelWidth);
                    panelCurrentMode = PanelMode.Open;
                }
            }
        }

        public void OnImportsSatisfied()
        {
            // Requests raised by the presentation go through the same guarded methods as F11 and
            // the command handlers.
            ModelViewPresentation.EnterFullScreenRequested += (s, e) =>
            {
                EnterFullScreen();
            };

            ModelViewPresentation.ExitFullScreenRequested += (s, e) =>
            {
                ExitFullScreen();
            };

            var shortcuts = new Dictionary<KeyboardShortcut, Action>
            {
                {
                    new KeyboardShortcut(Key.F11, ModifierKeys.None),
                () =>
                {
                    // F11 acts only while the main window shows the model view, and toggles full
                    // screen.
                    if (MainWindowView.CurrentViewType != MainWindowViewType.ModelView)
                        return;
                        if (ModelViewPresentation.IsFullScreen)
                        {
                            ExitFullScreen();
                        }
                        else
                        {
                            EnterFullScreen();
                        }
                    }
                }
            };

            KeyboardShortcutManager.RegisterShortcuts(this, shortcuts);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Tab and Return are passed on unchanged here; Return is handled later in
                // OnKeyDown.
                case Key.Tab:
                case Key.Return:
                    break;

                case Key.Escape:
                    // Each Escape press takes one step: it deactivates a non-default tool;
                    // otherwise it clears the selection in all four collections if any has one;
                    // otherwise it zooms to the world area. It then always leaves full screen,
                    // which does nothing when not in full screen. The event is not marked handled.
                    if (Tools.ActiveTool != Tools.DefaultTool)
                    {
                        Tools.Deactivate();
                    }
                    else if (Workspace.Objects.Selected.Any() || Workspace.Markups.Selected.Any() || Workspace.ClipPlanes.Selected.Any() || Workspace.Grids.Selected.Any())
                    {
                        Workspace.Objects.UnselectAll();
                        Workspace.Markups.UnselectAll();
                        Workspace.ClipPlanes.UnselectAll();
                        Workspace.Grids.UnselectAll();
                    }
                    else
                    {
                        Workspace.ZoomToWorldArea();
                    }

                    ExitFullScreen();
                    break;

            }
            base.OnPreviewKeyDown(e);
        }

        [CommandHandler("EnterFullScreen")]
        public void EnterFullScreen()
        {
            // The guard makes repeated calls do nothing, so savedWindowState is not overwritten
            // with Maximized.
            if (ModelViewPresentation.IsFullScreen == false)
            {
                savedWindowState = Application.Current.MainWindow.WindowState;
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
                ModelViewPresentation.IsFullScreen = !ModelViewPresentation.IsFullScreen;

                // Both panels are collapsed after their modes and widths are recorded;
                // ExitFullScreen uses those records to restore them.
                ShowHidePanel(true, leftPanel, ref leftPanelPreviousMode, ref leftPanelCurrentMode, ref leftPanelWidth, LeftPanelMinWidth, leftPanelMaxWidth);
                ShowHidePanel(true, rightPanel, ref rightPanelPreviousMode, ref rightPanelCurrentMode, ref rightPanelWidth, RightPanelMinWidth, rightPanelMaxWidth);
                Tools.Deactivate();
                // Moves keyboard focus here so that Escape and the keys in OnKeyDown reach this
                // control.
                this.Focus();
                Keyboard.Focus(this);
            }
        }

        [CommandHandler("ExitFullScreen")]
        public void ExitFullScreen()
        {
            if (ModelViewPresentation.IsFullScreen == true)
            {
                Application.Current.MainWindow.WindowState = savedWindowState;
                ModelViewPresentation.IsFullScreen = false;

                ShowHidePanel(false, leftPanel, ref leftPanelPreviousMode, ref leftPanelCurrentMode, ref leftPanelWidth, LeftPanelMinWidth, leftPanelMaxWidth);
                ShowHidePanel(false, rightPanel, ref rightPanelPreviousMode, ref rightPanelCurrentMode, ref rightPanelWidth, RightPanelMinWidth, rightPanelMaxWidth);
                this.Focus();
                Keyboard.Focus(this);

                // Leaving full screen also stops a running slide show.
                ViewManagement.IsSlideShowRunning = false;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Space:
                    ModelViewCommands.ZoomToSelected();
                    e.Handled = true;
                    break;

                case Key.Back:
                    // Only Shift on its own hides the unselected objects. Any other modifier
                    // combination, such as Ctrl+Shift, hides the selected ones.
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        ModelViewCommands.HideUnselected();
                    }
                    else
                    {
                        ModelViewCommands.HideSelected();
                    }
                    e.Handled = true;
                    break;

                case Key.Delete:
                    ModelViewCommands.RemoveSelected();
                    e.Handled = true;
                    break;

                case Key.Return:
                    RightPanel.OpenSelectedItems();
                    e.Handled = true;
                    break;

                // Only keys not handled above reach the base handler.
                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        /// <summary>
        /// Called through the IResetToDefault export. It sets the view to solid, non-ghost, with
        /// transparency 1, and moves the slider to match when the slider part exists.
        /// </summary>
        void IResetToDefault.ResetToDefault()
        {
            ModelViewPresentation.IsGhost = false;
            ModelViewPresentation.IsSolid = true;
            ModelViewPresentation.Transparency = 1;

            if (sliderControl != null)
            {
                sliderControl.Value = 1;
            }
        }
    }
}
