using System.ComponentModel;

namespace Tekla.Reviewer.ViewModel.ProjectWorkspace
{
    /// <summary>
    /// A tab of the right panel is about to close; handlers may cancel it.
    /// </summary>
    public class TabClosingEventArgs : CancelEventArgs
    {
        public TabClosingEventArgs(object dataContext)
        {
            DataContext = dataContext;
        }

        /// <summary>
        /// The item the tab shows.
        /// </summary>
        public object DataContext { get; private set; }
    }
}
