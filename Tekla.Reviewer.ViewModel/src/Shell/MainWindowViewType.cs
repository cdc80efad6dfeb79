namespace Tekla.Reviewer.ViewModel.Shell
{
    /// <summary>
    /// Main window content type; None is the default value.
    /// </summary>
    public enum MainWindowViewType
    {
        None,
        ProjectLibrary,
        Workspace,
        HelpCenter,

        // Names the views use for the same values.
        Undefined = None,
        ProjectWorkspace = Workspace,
        ModelView = Workspace,
        EditConstraint = Workspace,
        Red = Workspace,
        WebBrowser = HelpCenter
    }
}
