/*
 * Holds the state and commands that a message box window binds to. It is built once from the Show
 * arguments and then driven by button clicks. The constructor turns the requested button set into
 * visibilities, the icon kind into an image, and the default result into a default-button flag
 * plus an initial checkbox state. It then creates commands that record a WpfMessageBoxResult and
 * close the window passed in. WpfMessageBox.Show reads Result after ShowDialog returns, so every
 * command that closes the window sets Result first.
 */
namespace Tekla.WPF.Controls
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using Tekla.WPF.Commands;
    using Tekla.WPF.Shell;

    /// <summary>
    /// Each bindable property has a private backing field and a setter that compares the new value
    /// with the current one, so assigning an equal value raises no PropertyChanged event.
    /// </summary>
    internal class WpfMessageBoxViewModel : INotifyPropertyChanged
    {
        #region Private fields
        private string _messageBoxText;
        private string _caption;
        private bool _isOkButtonDefault;
        private bool _isYesButtonDefault;
        private bool _isNoButtonDefault;
        private bool _isCancelButtonDefault;
        private ImageSource _icon;
        /// <summary>
        /// The four visibility fields start as Visibility.Visible, the enum's zero value, so
        /// SetButtons only collapses what a button set does not use.
        /// </summary>
        private Visibility _okButtonVisibility;
        private Visibility _yesNoButtonVisibility;
        private Visibility _cancelButtonVisibility;
        private Visibility _applyToAllCheckBoxVisibility;
        /// <summary>
        /// Read directly by the Yes and No commands when they run, so it reflects the checkbox at
        /// click time rather than at construction.
        /// </summary>
        private bool _applyToAllChecked;
        #endregion

        #region Constructors

        /// <summary>
        /// When WpfMessageBox.Show creates this, it runs before the object becomes the DataContext,
        /// so the notifications raised here reach no listeners. The window reference is kept only
        /// inside the command lambdas.
        /// </summary>
        public WpfMessageBoxViewModel(
            Window messageBox,
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            bool applyToAll,
            MessageBoxImage icon,
            WpfMessageBoxResult defaultResult)
        {
            this.MessageBoxText = messageBoxText;
            this.Caption = caption;
            this.SetButtons(button, applyToAll);
            this.SetIcon(icon);
            this.SetDefaultResult(defaultResult);
            this.SetCommands(messageBox, button);
            // YesNo also starts at Cancel, even though it shows no Cancel button.
            this.Result = button == MessageBoxButton.OK ? WpfMessageBoxResult.Ok : WpfMessageBoxResult.Cancel;
        }
        #endregion

        /// <summary>
        /// Marks at most one button as default; None and any unknown value leave all four flags
        /// false. The ToAll results pick Yes or No and pre-tick the checkbox. For example, with
        /// YesToAll, pressing the default Yes button without touching the checkbox runs YesCommand,
        /// sees the flag true and returns YesToAll.
        /// </summary>
        private void SetDefaultResult(WpfMessageBoxResult defaultResult)
        {
            switch (defaultResult)
            {
                case WpfMessageBoxResult.Ok:
                    this.IsOkButtonDefault = true;
                    break;
                case WpfMessageBoxResult.No:
                    this.IsNoButtonDefault = true;
                    this.ApplyToAllChecked = false;
                    break;
                case WpfMessageBoxResult.Yes:
                    this.IsYesButtonDefault = true;
                    this.ApplyToAllChecked = false;
                    break;
                case WpfMessageBoxResult.Cancel:
                    this.IsCancelButtonDefault = true;
                    break;
                case WpfMessageBoxResult.NoToAll:
                    this.IsNoButtonDefault = true;
                    this.ApplyToAllChecked = true;
                    break;
                case WpfMessageBoxResult.YesToAll:
                    this.IsYesButtonDefault = true;
                    this.ApplyToAllChecked = true;
                    break;
                case WpfMessageBoxResult.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// MessageBoxImage aliases share values: Error and Stop equal Hand, Warning equals
        /// Exclamation, and Information equals Asterisk. These four cases therefore cover every
        /// named icon except None, which leaves Icon null. System.Drawing icons are converted with
        /// ToImageSource so WPF can bind them.
        /// </summary>
        private void SetIcon(MessageBoxImage icon)
        {
            switch (icon)
            {
                case MessageBoxImage.Hand:
                    this.Icon = SystemIcons.Error.ToImageSource();
                    break;
                case MessageBoxImage.Exclamation:
                    this.Icon = SystemIcons.Warning.ToImageSource();
                    break;
                case MessageBoxImage.Question:
                    this.Icon = SystemIcons.Question.ToImageSource();
                    break;
                case MessageBoxImage.Asterisk:
                    this.Icon = SystemIcons.Information.ToImageSource();
                    break;
                default:
                    this.Icon = null;
                    break;
            }
        }

        /// <summary>
        /// Yes and No share one visibility, so they always appear or vanish together. YesNo shows
        /// Yes and No, YesNoCancel adds Cancel, OK shows only OK, OKCancel shows OK and Cancel, and
        /// an unknown value collapses everything. The checkbox can show only for the two Yes/No
        /// sets and only when applyToAll is true.
        /// </summary>
        private void SetButtons(MessageBoxButton button, bool applyToAll)
        {
            switch (button)
            {
                case MessageBoxButton.YesNo:
                    this.OkButtonVisibility = this.CancelButtonVisibility = Visibility.Collapsed;
                    this.ApplyToAllCheckBoxVisibility = applyToAll ? Visibility.Visible : Visibility.Collapsed;
                    break;
                case MessageBoxButton.YesNoCancel:
                    this.OkButtonVisibility = Visibility.Collapsed;
                    this.ApplyToAllCheckBoxVisibility = applyToAll ? Visibility.Visible : Visibility.Collapsed;
                    break;
                case MessageBoxButton.OK:
                    this.YesNoButtonVisibility = this.CancelButtonVisibility = Visibility.Collapsed;
                    this.ApplyToAllCheckBoxVisibility = Visibility.Collapsed;
                    break;
                case MessageBoxButton.OKCancel:
                    this.YesNoButtonVisibility = Visibility.Collapsed;
                    this.ApplyToAllCheckBoxVisibility = Visibility.Collapsed;
                    break;
                default:
                    this.YesNoButtonVisibility = this.OkButtonVisibility = this.CancelButtonVisibility = this.ApplyToAllCheckBoxVisibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// The lambdas capture messageBoxWindow and button, so they keep both alive as long as the
        /// commands exist.
        /// </summary>
        private void SetCommands(Window messageBoxWindow, MessageBoxButton button)
        {
            this.OkCommand = new RelayCommand(_ =>
            {
                this.Result = WpfMessageBoxResult.Ok;
                messageBoxWindow.Close();
            });

            this.CancelCommand = new RelayCommand(_ =>
            {
                this.Result = WpfMessageBoxResult.Cancel;
                messageBoxWindow.Close();
            });

            this.NoCommand = new RelayCommand(_ =>
            {
                // With the checkbox ticked at click time No gives NoToAll; otherwise it gives No.
                this.Result = _applyToAllChecked ? WpfMessageBoxResult.NoToAll : WpfMessageBoxResult.No;
                messageBoxWindow.Close();
            });


            this.YesCommand = new RelayCommand(_ =>
            {
                this.Result = _applyToAllChecked ? WpfMessageBoxResult.YesToAll : WpfMessageBoxResult.Yes;
                messageBoxWindow.Close();
            });


            // Runs on Escape, as wired in WpfMessageBox.OnApplyTemplate. For YesNo there is no
            // neutral answer, so Escape does nothing and the window stays open. OK closes as Ok,
            // and both sets with Cancel close as Cancel.
            this.CloseCommand = new RelayCommand(_ =>
            {
                switch (button)
                {
                    case MessageBoxButton.OK:
                        this.Result = WpfMessageBoxResult.Ok;
                        messageBoxWindow.Close();
                        break;
                    case MessageBoxButton.OKCancel:
                    case MessageBoxButton.YesNoCancel:
                        this.Result = WpfMessageBoxResult.Cancel;
                        messageBoxWindow.Close();
                        break;
                    case MessageBoxButton.YesNo:
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Does nothing when no handler is attached. The names passed in are string literals and
        /// must match the property names exactly, or bindings will not refresh.
        /// </summary>
        private void NotifyPropertyChange(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties
        /// <summary>
        /// Closing the window without running a command, for example from the title bar, gives Ok
        /// for the OK box and Cancel otherwise.
        /// </summary>
        public WpfMessageBoxResult Result { get; private set; }

        public string MessageBoxText
        {
            get
            {
                return _messageBoxText;
            }
            set
            {
                if (_messageBoxText != value)
                {
                    _messageBoxText = value;
                    this.NotifyPropertyChange("MessageBoxText");
                }
            }
        }

        public string Caption
        {
            get
            {
                return _caption;
            }
            set
            {
                if (_caption != value)
                {
                    _caption = value;
                    this.NotifyPropertyChange("Caption");
                }
            }
        }

        /// <summary>
        /// ImageSource has no value equality here, so a new image for the same system icon still
        /// counts as a change and notifies.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    this.NotifyPropertyChange("Icon");
                }
            }
        }

        public bool IsOkButtonDefault
        {
            get
            {
                return _isOkButtonDefault;
            }
            set
            {
                if (_isOkButtonDefault != value)
                {
                    _isOkButtonDefault = value;
                    this.NotifyPropertyChange("IsOkButtonDefault");
                }
            }
        }

        public bool IsYesButtonDefault
        {
            get
            {
                return _isYesButtonDefault;
            }
            set
            {
                if (_isYesButtonDefault != value)
                {
                    _isYesButtonDefault = value;
                    this.NotifyPropertyChange("IsYesButtonDefault");
                }
            }
        }

        public bool IsNoButtonDefault
        {
            get
            {
                return _isNoButtonDefault;
            }
            set
            {
                if (_isNoButtonDefault != value)
                {
                    _isNoButtonDefault = value;
                    this.NotifyPropertyChange("IsNoButtonDefault");
                }
            }
        }

        public bool IsCancelButtonDefault
        {
            get
            {
                return _isCancelButtonDefault;
            }
            set
            {
                if (_isCancelButtonDefault != value)
                {
                    _isCancelButtonDefault = value;
                    this.NotifyPropertyChange("IsCancelButtonDefault");
                }
            }
        }

        /// <summary>
        /// Stored even while the checkbox is collapsed. A YesToAll or NoToAll default therefore
        /// still yields the ToAll result when the matching button is pressed.
        /// </summary>
        public bool ApplyToAllChecked
        {
            get
            {
                return _applyToAllChecked;
            }
            set
            {
                if (_applyToAllChecked != value)
                {
                    _applyToAllChecked = value;
                    this.NotifyPropertyChange("ApplyToAllChecked");
                }
            }
        }

        public Visibility OkButtonVisibility
        {
            get
            {
                return _okButtonVisibility;
            }
            set
            {
                if (_okButtonVisibility != value)
                {
                    _okButtonVisibility = value;
                    this.NotifyPropertyChange("OkButtonVisibility");
                }
            }
        }

        public Visibility YesNoButtonVisibility
        {
            get
            {
                return _yesNoButtonVisibility;
            }
            set
            {
                if (_yesNoButtonVisibility != value)
                {
                    _yesNoButtonVisibility = value;
                    this.NotifyPropertyChange("YesNoButtonVisibility");
                }
            }
        }

        public Visibility CancelButtonVisibility
        {
            get
            {
                return _cancelButtonVisibility;
            }
            set
            {
                if (_cancelButtonVisibility != value)
                {
                    _cancelButtonVisibility = value;
                    this.NotifyPropertyChange("CancelButtonVisibility");
                }
            }
        }

        public Visibility ApplyToAllCheckBoxVisibility
        {
            get
            {
                return _applyToAllCheckBoxVisibility;
            }
            set
            {
                if (_applyToAllCheckBoxVisibility != value)
                {
                    _applyToAllCheckBoxVisibility = value;
                    this.NotifyPropertyChange("ApplyToAllCheckBoxVisibility");
                }
            }
        }

        /// <summary>
        /// All five commands are assigned once in SetCommands and never replaced, so they need no
        /// change notification.
        /// </summary>
        public ICommand YesCommand { get; private set; }

        public ICommand NoCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

        public ICommand OkCommand { get; private set; }

        public ICommand CloseCommand { get; private set; }
        #endregion
    }
}
