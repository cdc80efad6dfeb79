namespace Tekla.Reviewer.ViewModel.Shell
{
    using System;

    /// <summary>
    /// Event data for a switch of the main window's view.
    /// </summary>
    public sealed class ViewSwitchedEventArgs : EventArgs
    {
        public ViewSwitchedEventArgs(MainWindowViewType viewType)
        {
            ViewType = viewType;
        }

        public MainWindowViewType ViewType { get; private set; }
    }
}
