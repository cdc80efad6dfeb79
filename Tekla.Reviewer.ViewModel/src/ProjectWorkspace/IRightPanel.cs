using System;

namespace Tekla.Reviewer.ViewModel.ProjectWorkspace
{
    /// <summary>
    /// Right-hand panel with switchable views and tab items that are opened and closed by their
    /// model object.
    /// </summary>
    public interface IRightPanel
    {
        /// <summary>
        /// Activate objects view
        /// </summary>
        void ActivateObjectsView();

        /// <summary>
        /// Activate notes view
        /// </summary>
        void ActivateNotesView();

        /// <summary>
        /// Activate documents view
        /// </summary>
        void ActivateDocumentsView();

        /// <summary>
        /// Activate conflicts view
        /// </summary>
        void ActivateConflictsView();

        /// <summary>
        /// Close all right bar item
        /// </summary>
        void CloseAll();

        /// <summary>
        /// Open the tabitem by model object
        /// </summary>
        void OpenItem(object item);

        /// <summary>
        /// Closes the tabitem by model object
        /// </summary>
        void CloseItem(object item);

        /// <summary>
        /// Occurs when a tab item is closing.
        /// </summary>
        event EventHandler<TabClosingEventArgs> TabClosing;
    }
}
