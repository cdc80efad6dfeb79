/*
 * Carries an error message for a show-error-dialog event, and the constructor rejects a null
 * message.
 */
namespace Tekla.Reviewer.ViewModel
{
    using System;
    using Tekla;

    public class ShowErrorDialogEventArgs : EventArgs
    {
        public ShowErrorDialogEventArgs(string message)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            Message = message;
        }

        public string Message { get; private set; }
    }
}
