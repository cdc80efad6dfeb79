namespace Tekla.Reviewer.UserInterface.Notes
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Tekla.Reviewer.UserInterface.Shell;
    using Tekla.WPF;

    /// <summary>
    /// A popup control that contains comments.
    /// </summary>
    internal class NotePopup : ItemsControl
    {
        /// <summary>
        /// Initializes the <see cref="NotePopup"/> class.
        /// </summary>
        static NotePopup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(NotePopup),
                new FrameworkPropertyMetadata(typeof(NotePopup)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotePopup"/> class.
        /// </summary>
        public NotePopup()
        {
            // Listening for bubbling Click means any button inside the popup, including ones in
            // item templates, closes it.
            this.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.OnButtonClick));
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            this.CloseParentPopup();
        }

        private void CloseParentPopup()
        {
            // The popup is found through the containing PropertiesPopupContent; if that content is
            // not the direct child of a Popup, nothing closes.
            PropertiesPopupContent content = this.FindParent<PropertiesPopupContent>();
            if (content != null && (content.Parent is Popup))
            {
                ((Popup)content.Parent).IsOpen = false;
            }
        }
    }
}
