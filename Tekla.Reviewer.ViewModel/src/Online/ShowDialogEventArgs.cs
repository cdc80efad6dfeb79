using System;

namespace Tekla.Reviewer.ViewModel.Online
{
    /// <summary>
    /// Asks the view to show a dialog for the view model; the view writes the dialog result back.
    /// </summary>
    public class ShowDialogEventArgs : EventArgs
    {
        public ShowDialogEventArgs(DialogViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public DialogViewModel ViewModel { get; private set; }

        public bool? Result { get; set; }
    }
}
