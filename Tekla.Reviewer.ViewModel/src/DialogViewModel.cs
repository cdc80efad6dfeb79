/*
 * Base view model for dialogs: the static Submit and Cancel handlers forward to virtual OnSubmit
 * and OnClose unless the dialog is busy, and OnClose raises RequestClose for whoever hosts the
 * dialog. IsBusy drives the application-wide wait cursor, and IsValid follows a running count of
 * WPF validation errors. Subclasses override OnSubmit to start work and OnClose to detach their
 * handlers, calling the base OnClose last.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Tekla.BIM.Toolkit;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel
{
    public class DialogViewModel : BindingSource
    {
        private EventHandler _requestClose;
        private bool _busy;
        private bool _valid = true;
        private int _validationErrorCount;

        #region Commands

        /// <summary>
        /// Calls are ignored while IsBusy is true, so a second submit cannot start while earlier
        /// work is still pending.
        /// </summary>
        [CommandHandler("Dialog.Submit", typeof(DialogViewModel))]
        public static void Submit(DialogViewModel dialogVM)
        {
            if (dialogVM != null && !dialogVM.IsBusy)
            {
                dialogVM.OnSubmit();
            }
        }

        [CommandHandler("Dialog.Cancel", typeof(DialogViewModel))]
        public static void Cancel(DialogViewModel dialogVM)
        {
            if (dialogVM != null && !dialogVM.IsBusy)
            {
                dialogVM.Close();
            }
        }

        public void Close()
        {
            OnClose();
        }

        #endregion

        #region Events

        protected virtual void OnSubmit()
        {
            Close();
        }

        protected virtual void OnClose()
        {
            IsBusy = false;
            // IsBusy is cleared first so that the wait cursor is gone before listeners close the
            // dialog.
            _requestClose.Raise(this, EventArgs.Empty);
        }

        public void OnValidationError(object sender, RoutedEventArgs e)
        {
            var validationEvent = e as ValidationErrorEventArgs;
            if (validationEvent == null)
            {
                throw new Exception("Unexpected event args");
            }

            // Each Added raises the count and each Removed lowers it; for example, two errors
            // added and one removed leave 1, so IsValid stays false until the last error is
            // removed.
            switch (validationEvent.Action)
            {
                case ValidationErrorEventAction.Added:
                    _validationErrorCount++;
                    break;
                case ValidationErrorEventAction.Removed:
                    _validationErrorCount--;
                    break;
                default:
                    throw new Exception("Unknown action");
            }

            IsValid = _validationErrorCount == 0;
        }

        public event EventHandler RequestClose
        {
            add { _requestClose += value; }
            remove { _requestClose -= value; }
        }

        #endregion

        #region Busy State

        public bool IsBusy
        {
            get { return _busy; }
            protected set
            {
                if (value != _busy)
                {
                    _busy = value;
                    // Mouse.OverrideCursor applies to the whole application, and null restores the
                    // normal cursors.
                    Mouse.OverrideCursor = _busy ? Cursors.Wait : null;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }

        public bool IsValid
        {
            get { return _valid; }
            protected set
            {
                if (value != _valid)
                {
                    _valid = value;
                    RaisePropertyChanged("IsValid");
                }
            }
        }

        #endregion
    }
}
