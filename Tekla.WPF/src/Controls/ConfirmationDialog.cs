/*
 * Shows a message in a modal window built on each ShowDialog call and returns which button the
 * user clicked. ShowDialog sets MessageText, resets the result and, if no Style is set yet, loads
 * a style for the requested buttons through SetStyle. When the template is applied,
 * OnApplyTemplate finds the PART_ buttons and hooks their clicks. Each click handler writes
 * _result and closes _window, and ShowDialog returns _result once the blocking Window.ShowDialog
 * comes back. While the dialog is open, a visible main window serves as the owner and is disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Confirmation dialog.
    /// </summary>
    [System.ComponentModel.Category( "Controls" )]
    [System.ComponentModel.Description( "Confirmation dialog." )]
    [TemplatePart( Name = "PART_NoAllButton", Type = typeof ( Button ) )]
    [TemplatePart( Name = "PART_CancelButton", Type = typeof ( Button ) )]
    [TemplatePart( Name = "PART_OkAllButton", Type = typeof ( Button ) )]
    [TemplatePart( Name = "PART_OkButton", Type = typeof ( Button ) )]
    [TemplatePart( Name = "PART_NoButton", Type = typeof ( Button ) )]
    [TemplatePart( Name = "PART_YesButton", Type = typeof ( Button ) )]
    public class ConfirmationDialog : Control
    {
        /// <summary>
        /// Window created by each ShowDialog call; the click handlers close it, so they only work
        /// while a dialog is showing.
        /// </summary>
        private Window _window;
        /// <summary>
        /// Starts as Cancel, so closing the window before any button is clicked yields Cancel. The
        /// handlers overwrite it and ShowDialog resets it on every call.
        /// </summary>
        private ConfirmationDialogResults _result = ConfirmationDialogResults.Cancel;
        /// <summary>
        /// Typed object so a template can present any content, though ShowDialog assigns only
        /// strings to it.
        /// </summary>
        public static readonly DependencyProperty MessageTextProperty = DependencyProperty.Register( "MessageText", typeof ( object ), typeof ( ConfirmationDialog ), new PropertyMetadata() );

        static ConfirmationDialog()
        {
            // Keys the default style to this type, so a theme style for ConfirmationDialog can
            // apply even while the Style property itself stays null.
            DefaultStyleKeyProperty.OverrideMetadata( typeof ( ConfirmationDialog ), new FrameworkPropertyMetadata( typeof ( ConfirmationDialog ) ) );
        }

        public object MessageText
        {
            get
            {
                return GetValue( MessageTextProperty );
            }
            set
            {
                SetValue( MessageTextProperty, value );
            }
        }

        #region Template Parts
        private Button _okButton;
        private Button _yesButton;
        private Button _noButton;
        private Button _cancelButton;
        private Button _okAllButton;
        private Button _noAllButton;

        /// <summary>
        /// Each PART_ button is optional: if a template lacks one, its field stays null and no
        /// handler is attached, so a style needs only the buttons it shows.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _okButton = Template.FindName( "PART_OkButton", this ) as Button;
            if ( _okButton != null )
            {
                _okButton.Click += HandleOkButtonClick;
            }
            _noButton = Template.FindName( "PART_NoButton", this ) as Button;
            if ( _noButton != null )
            {
                _noButton.Click += HandleNoButtonClick;
            }
            _cancelButton = Template.FindName( "PART_CancelButton", this ) as Button;
            if ( _cancelButton != null )
            {
                _cancelButton.Click += HandleCancelButtonClick;
            }
            _okAllButton = Template.FindName( "PART_OkAllButton", this ) as Button;
            if ( _okAllButton != null )
            {
                _okAllButton.Click += HandleOkAllButtonClick;
            }
            _noAllButton = Template.FindName( "PART_NoAllButton", this ) as Button;
            if ( _noAllButton != null )
            {
                _noAllButton.Click += HandleNoAllButtonClick;
            }
            _yesButton = Template.FindName( "PART_YesButton", this ) as Button;
            if ( _yesButton != null )
            {
                _yesButton.Click += HandleYesButtonClick;
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Loads the dictionary at the relative pack URI in source and applies its entry under
        /// styleKey as this control's Style. A failure to load the dictionary or to cast the entry
        /// is rethrown as an ArgumentException wrapping the original error; otherwise it returns
        /// true, so callers never see false.
        /// </summary>
        public bool SetStyle( string styleKey, string source )
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();

            try
            {
                resourceDictionary.Source = new Uri( source, UriKind.Relative );
            }
            catch ( Exception exception )
            {
                throw new ArgumentException( "source", exception );
            }

            try
            {
                Style = ( Style ) resourceDictionary[styleKey];
            }
            catch ( Exception exception )
            {
                throw new ArgumentException( "styleKey", exception );
            }

            return true;
        }

        /// <summary>
        /// Shows an OK/Cancel dialog with a blank title.
        /// </summary>
        public ConfirmationDialogResults ShowDialog( string messageText )
        {
            return ShowDialog( string.Empty, messageText, ConfirmationDialogButtons.OkCancel );
        }

        public ConfirmationDialogResults ShowDialog( string headerText, string messageText )
        {
            return ShowDialog( headerText, messageText, ConfirmationDialogButtons.OkCancel );
        }

        /// <summary>
        /// Blocks until the window closes and returns the value set by the clicked button, or
        /// Cancel when the window is closed some other way.
        /// </summary>
        public ConfirmationDialogResults ShowDialog( string headerText, string messageText, ConfirmationDialogButtons buttons )
        {
            MessageText = messageText;
            _result = ConfirmationDialogResults.Cancel;

            // The style is chosen from buttons only while none is set, so after the first call, or
            // after SetStyle, later calls reuse that style whatever buttons they pass. Values not
            // listed, OkCancel included, get the OK/Cancel style.
            if ( Style == null )
            {
                switch ( buttons )
                {
                    case ConfirmationDialogButtons.Ok:
                        SetStyle( "ConfirmationDialogOkStyle", "/Tekla.WPF;component/Themes/Generic/ConfirmationDialogOk.xaml" );
                        break;
                    case ConfirmationDialogButtons.YesNoCancel:
                        SetStyle( "ConfirmationDialogYesNoStyle", "/Tekla.WPF;component/Themes/Generic/ConfirmationDialogYesNo.xaml" );
                        break;
                    case ConfirmationDialogButtons.YesNoAllCancel:
                        SetStyle( "ConfirmationDialogYesNoAllStyle", "/Tekla.WPF;component/Themes/Generic/ConfirmationDialogYesNoAll.xaml" );
                        break;
                    default:
                        SetStyle( "ConfirmationDialogOkCancelStyle", "/Tekla.WPF;component/Themes/Generic/ConfirmationDialogOkCancel.xaml" );
                        break;
                }
            }

            Window owner = null;
            WindowStartupLocation startupLocation = WindowStartupLocation.CenterScreen;
            // The main window becomes the owner only if it exists and is visible, and the dialog
            // then centers on it; otherwise the dialog has no owner and centers on the screen.
            if ( Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible )
            {
                owner = Application.Current.MainWindow;
                startupLocation = WindowStartupLocation.CenterOwner;
            }

            // A new window is built for each call with this control as content, sized to that
            // content and not resizable.
            _window = new Window {
                SizeToContent = SizeToContent.WidthAndHeight,
                Title = headerText,
                Content = this,
                Owner = owner,
                WindowStartupLocation = startupLocation,
                ResizeMode = ResizeMode.NoResize
            };

            // The owner's earlier IsEnabled value is saved and restored afterwards, so an owner
            // that was already disabled stays disabled: false before gives false after.
            bool ownerIsEnabled = false;
            if ( owner != null )
            {
                ownerIsEnabled = owner.IsEnabled;
                owner.IsEnabled = false; // disable owner
            }

            // Only after this blocking call returns does _result hold the clicked button's value.
            _window.ShowDialog(); // show ConfirmationDialog

            if ( owner != null )
            {
                owner.IsEnabled = ownerIsEnabled; // re-enable owner
            }

            return _result;
        }
        #endregion

        /// <summary>
        /// OK reports Yes, the same value as the Yes button.
        /// </summary>
        private void HandleOkButtonClick( object sender, RoutedEventArgs e )
        {
            _result = ConfirmationDialogResults.Yes;
            _window.Close();
        }

        private void HandleNoButtonClick( object sender, RoutedEventArgs e )
        {
            _result = ConfirmationDialogResults.No;
            _window.Close();
        }

        private void HandleCancelButtonClick( object sender, RoutedEventArgs e )
        {
            _result = ConfirmationDialogResults.Cancel;
            _window.Close();
        }

        private void HandleOkAllButtonClick( object sender, RoutedEventArgs e )
        {
            _result = ConfirmationDialogResults.YesToAll;
            _window.Close();
        }

        private void HandleNoAllButtonClick( object sender, RoutedEventArgs e )
        {
            _result = ConfirmationDialogResults.NoToAll;
            _window.Close();
        }

        private void HandleYesButtonClick( object sender, RoutedEventArgs e )
        {
            _result = ConfirmationDialogResults.Yes;
            _window.Close();
        }
    }
}
