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
        HelpCenter
    }
}
