/*
 * Triggers the project-open ad slot once the window hosting the 3D workspace has laid itself out
 * after a project opens. Before that window is known, a one-second timer polls the workspace
 * visual until a hosting window is found. The window is then kept, so later opens hook its layout
 * event directly. Register must run first, because it creates the timer and hooks
 * ProjectManagement.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Reviewer.ViewModel.Projects;

namespace Tekla.Reviewer.ViewModel.Advertisement.Events
{
    [Export(typeof(IAdvertisementEvent))]
    internal sealed class ProjectLoadAdvertisementEvent : IAdvertisementEvent
    {
        private event EventHandler activated;

        private DispatcherTimer viewPort3dDetectorTimer;

        private Window viewPort3d;

        public void Register()
        {
            // A DispatcherTimer ticks on the dispatcher of the thread that runs Register.
            this.viewPort3dDetectorTimer = new DispatcherTimer();
            this.viewPort3dDetectorTimer.Interval = TimeSpan.FromSeconds(1);
            this.viewPort3dDetectorTimer.Tick += this.ViewPort3dDetectorTimerTick;
            
            this.ProjectManagement.Opened += this.ProjectManagementOpened;
        }

        private void ProjectManagementOpened(object sender, ProjectEventArgs e)
        {
            if (this.viewPort3d == null)
                this.viewPort3dDetectorTimer.Start();
            else
                this.viewPort3d.LayoutUpdated += this.Viewport3dContentRendered;
        }

        private void ViewPort3dDetectorTimerTick(object sender, EventArgs e)
        {
            // The visual may not exist yet or may not be a DependencyObject. In that case the
            // timer keeps running and tries again a second later.
            var visual = this.Workspace.Manipulator.Visual as DependencyObject;
            if (visual == null)
                return;

            // GetWindow returns null while the visual is not yet in a window, which also leaves
            // the timer running.
            this.viewPort3d = Window.GetWindow(visual);

            if (this.viewPort3d == null)
                return;

            this.viewPort3d.LayoutUpdated += this.Viewport3dContentRendered;
            this.viewPort3dDetectorTimer.Stop();
        }

        private void Viewport3dContentRendered(object sender, EventArgs e)
        {
            // LayoutUpdated fires on every layout pass. Unhooking first keeps one project open
            // from raising many activations.
            this.viewPort3d.LayoutUpdated -= this.Viewport3dContentRendered;
            this.activated.Raise(this, new EventArgs());
        }

        public event EventHandler Activated
        {
            add
            {
                this.activated += value;
            }
            remove
            {
                this.activated -= value;
            }
        }

        public string AdvertisementSlotIdentifier
        {
            get { return AdvertisementSlotIds.ProjectOpenPopup; }
        }

        [Import(typeof(IWorkspace))]
        internal IWorkspace Workspace { get; set; }

        [Import(typeof(ProjectManagement))]
        internal ProjectManagement ProjectManagement { get; set; }
    }
}
