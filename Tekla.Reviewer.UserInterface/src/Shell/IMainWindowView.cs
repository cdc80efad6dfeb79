namespace Tekla.Reviewer.UserInterface.Shell
{
    using Tekla.Reviewer.ViewModel.Shell;

    /// <summary>
    /// The main window's content area, which shows the view of the current view type.
    /// </summary>
    public interface IMainWindowView
    {
        object GetView(MainWindowViewType type);
    }
}
