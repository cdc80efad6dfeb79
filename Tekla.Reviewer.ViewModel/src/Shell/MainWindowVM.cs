namespace Tekla.Reviewer.ViewModel.Shell
{
    using System;
    using System.ComponentModel.Composition;
    using Tekla.BIM.Toolkit;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// Which view the main window shows: the project library, the open project's workspace or the
    /// help centre. Views bind to ViewType; parts that react to a switch listen to ViewSwitched.
    /// </summary>
    [Export(typeof(MainWindowVM))]
    public sealed class MainWindowVM : BindingSource
    {
        private MainWindowViewType viewType = MainWindowViewType.ProjectLibrary;

        public event EventHandler<ViewSwitchedEventArgs> ViewSwitched;

        public MainWindowViewType ViewType
        {
            get { return viewType; }
            set
            {
                if (viewType != value)
                {
                    viewType = value;
                    RaisePropertyChanged("ViewType");
                    ViewSwitched.Raise(this, new ViewSwitchedEventArgs(value));
                }
            }
        }

        public void ActivateProjectLibraryTab()
        {
            ViewType = MainWindowViewType.ProjectLibrary;
        }

        /// <summary>
        /// The workspace shows the active project only, so with no project the view stays as it is.
        /// </summary>
        public void ActivateProjectWorkspaceTab(Project project)
        {
            if (project != null)
            {
                ViewType = MainWindowViewType.Workspace;
            }
        }
    }
}
