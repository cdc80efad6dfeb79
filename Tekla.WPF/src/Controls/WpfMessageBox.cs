using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Parts are fetched with "as" in OnApplyTemplate, so a template that lacks one leaves the
    /// matching property null rather than throwing.
    /// </summary>
    [TemplatePart(Name = "PART_CancelButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_YesButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_NoButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_IconImage", Type = typeof(Image))]
    [TemplatePart(Name = "PART_MessageBoxTextBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_OkButton", Type = typeof(Button))]
    public class WpfMessageBox : Window
    {
        static WpfMessageBox()
        {
            // Without this the window would take Window's default style, and none of the PART_
            // elements or bindings would exist.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WpfMessageBox), new FrameworkPropertyMetadata(typeof(WpfMessageBox)));
        }
        #region Constructors
        /// <summary>
        /// Private, so instances are only created through Show, which always sets the DataContext
        /// the ViewModel property relies on.
        /// </summary>
        WpfMessageBox()
        {
        }
        #endregion

        #region Overloads of the Show() method
        /// <summary>
        ///   Shows a message box that has a message and that returns a result.
        /// </summary>
        /// <param name = "messageBoxText">A System.String that specifies the text to display.</param>
        /// <returns>
        ///   A WpfMessageBoxResult value that specifies which message box
        ///   button is clicked by the user.
        /// </returns>
        public static WpfMessageBoxResult Show(string messageBoxText)
        {
            // These shorter overloads all forward to the full Show. They default to the OK button,
            // the Asterisk (information) icon, no apply-to-all box, no default button and no
            // owner.
            return Show(null, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.Asterisk, false, WpfMessageBoxResult.None);
        }

        /// <summary>
        /// Shows a message box that has a message and title bar caption; and that returns a result.
        /// </summary>
        /// <param name = "messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name = "caption">A System.String that specifies the title bar caption to display.</param>
        /// <returns>
        ///   A WpfMessageBoxResult value that specifies which message box
        ///   button is clicked by the user.
        /// </returns>
        public static WpfMessageBoxResult Show(string messageBoxText, string caption)
        {
            return Show(null, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk, false, WpfMessageBoxResult.None);
        }

        /// <summary>
        /// Shows a message box that has a message; and that returns a result.
        /// </summary>
        /// <param name="owner">The window for the message box to block.</param>
        /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
        /// <returns>
        /// A WpfMessageBoxResult value that specifies which message box
        /// button is clicked by the user.
        /// </returns>
        public static WpfMessageBoxResult Show(Window owner, string messageBoxText)
        {
            return Show(owner, messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.Asterisk, false, WpfMessageBoxResult.None);
        }

        /// <summary>
        ///   Shows a message box that has a message, title bar caption and button; and that 
        ///   returns a result.
        /// </summary>
        /// <param name = "messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name = "caption">A System.String that specifies the title bar caption to display.</param>
        /// <param name = "button">A System.Windows.MessageBoxButton value that specifies which 
        /// button or buttons to display.</param>
        /// <returns>
        ///   A WpfMessageBoxResult value that specifies which message box
        ///   button is clicked by the user.
        /// </returns>
        public static WpfMessageBoxResult Show(string messageBoxText, string caption,
                                            MessageBoxButton button)
        {
            return Show(null, messageBoxText, caption, button, MessageBoxImage.Asterisk, false, WpfMessageBoxResult.None);
        }

        /// <summary>
        ///   Shows a message box that has a message, title bar caption and button; and that 
        ///   returns a result.
        /// </summary>
        /// <param name = "messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name = "caption">A System.String that specifies the title bar caption to display.</param>
        /// <param name = "button">A System.Windows.MessageBoxButton value that specifies which 
        /// button or buttons to display.</param>
        /// <param name="applyToAll">Show "apply to all" checkbox</param>
        /// <returns>
        ///   A WpfMessageBoxResult value that specifies which message box
        ///   button is clicked by the user.
        /// </returns>
        public static WpfMessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, bool applyToAll)
        {
            return Show(null, messageBoxText, caption, button, MessageBoxImage.Asterisk, applyToAll, WpfMessageBoxResult.None);
        }

        /// <summary>
        ///   Shows a message box that has a message, title bar caption, button, and icon; and that 
        ///   returns a result.
        /// </summary>
        /// <param name = "messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name = "caption">A System.String that specifies the title bar caption to display.</param>
        /// <param name = "button">A System.Windows.MessageBoxButton value that specifies which 
        /// button or buttons to display.</param>
        /// <param name="icon">Icon shown in message box</param>
        /// <param name="applyToAll">Show "apply to all" checkbox</param>
        /// <returns>
        ///   A WpfMessageBoxResult value that specifies which message box
        ///   button is clicked by the user.
        /// </returns>
        public static WpfMessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, bool applyToAll)
        {
            return Show(null, messageBoxText, caption, button, icon, applyToAll, WpfMessageBoxResult.None);
        }

        /// <summary>
        ///   Shows a message box that has a message, title bar caption, button, and icon; and that 
        ///   returns a result.
        /// </summary>
        /// <param name = "messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name = "caption">A System.String that specifies the title bar caption to display.</param>
        /// <param name = "button">A System.Windows.MessageBoxButton value that specifies which 
        ///   button or buttons to display.</param>
        /// <param name="icon">Icon show in MessageBox</param>
        /// <param name="applyToAll">Show "apply to all" checkbox</param>
        /// <param name="defaultResult">Result whose button is the default one.</param>
        /// <returns>
        ///   A WpfMessageBoxResult value that specifies which message box
        ///   button is clicked by the user.
        /// </returns>
        public static WpfMessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, bool applyToAll, WpfMessageBoxResult defaultResult)
        {
            return Show(null, messageBoxText, caption, button, icon, applyToAll, defaultResult);
        }

        /// <summary>
        /// Shows a message box that has a message, title bar caption, button, and icon; and that 
        /// returns a result.
        /// </summary>
        /// <param name="owner">The window for the message box to block.</param>
        /// <param name="messageBoxText">A System.String that specifies the text to display.</param>
        /// <param name="caption">A System.String that specifies the title bar caption to display.</param>
        /// <param name="button">A System.Windows.MessageBoxButton value that specifies which button or buttons 
        /// to display.</param>
        /// <param name="icon">image that shows in message box</param>
        /// <param name="applyToAll">Show "apply to all" checkbox</param>
        /// <param name="defaultResult">Result whose button is the default one.</param>
        /// <returns>
        ///   A WpfMessageBoxResult value that specifies which message box
        ///   button is clicked by the user.
        /// </returns>
        public static WpfMessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.Asterisk, bool applyToAll = false, WpfMessageBoxResult defaultResult = WpfMessageBoxResult.None)
        {
            // With no owner the dialog centres on the screen; otherwise it centres on the owner
            // and blocks only that window.
            var msgBox = new WpfMessageBox
            {
                Owner = owner,
                WindowStartupLocation = (owner == null) ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner
            };
            // The DataContext must be set before ShowDialog, because the template is applied
            // during showing and the Escape handler casts DataContext. The view model keeps the
            // window so its commands can close it.
            msgBox.DataContext = new WpfMessageBoxViewModel(msgBox, messageBoxText, caption, button, applyToAll, icon, defaultResult);
            // Blocks until the window closes. Result is read only afterwards, once a command has
            // stored it.
            msgBox.ShowDialog();
            return msgBox.ViewModel.Result;
        }
        #endregion
        #region Overrides
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.IconImage = this.GetTemplateChild("PART_IconImage") as Image;
            this.MessageBoxTextBlock = this.GetTemplateChild("PART_MessageBoxTextBlock") as TextBlock;
            this.YesButton = this.GetTemplateChild("PART_YesButton") as Button;
            this.NoButton = this.GetTemplateChild("PART_NoButton") as Button;
            this.OkButton = this.GetTemplateChild("PART_OkButton") as Button;
            this.CancelButton = this.GetTemplateChild("PART_CancelButton") as Button;
            this.ApplyToAllCheckBox = this.GetTemplateChild("PART_ApplyToAllCheckBox") as CheckBox;
            // Escape is handled here rather than through IsCancel, so its meaning follows the
            // button set in CloseCommand. Every call to OnApplyTemplate adds another handler.
            this.KeyDown +=(s,e)=>
                {
                    if(e.Key == Key.Escape )
                    {
                        ViewModel.CloseCommand.Execute(null);
                    }
                };
        }
        #endregion

        #region Private Properties

        private WpfMessageBoxViewModel ViewModel
        {
            // Throws InvalidCastException if DataContext is replaced with another type, and
            // returns null if it is unset.
            get { return (WpfMessageBoxViewModel) DataContext; }
        }



        #endregion

        #region Internal Properties
        internal Image IconImage { get; set; }
        internal TextBlock MessageBoxTextBlock { get; set; }
        internal Button YesButton { get; set; }
        internal Button NoButton { get; set; }
        internal Button OkButton { get; set; }
        internal Button CancelButton { get; set; }
        internal CheckBox ApplyToAllCheckBox { get; set; }
        #endregion
    }
}
