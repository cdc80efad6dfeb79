namespace Tekla.Reviewer.UserInterface.Online
{
    /// <summary>
    /// The help centre's browser view, shown by the main window for the help centre view type.
    /// </summary>
    public interface IWebBrowserView
    {
    }
}
