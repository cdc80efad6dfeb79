/*
 * Popup content for a selection of document files that lets the user edit their shared tags in one
 * text box. When loaded, it pre-fills the box only if every file has the same tags. An accepted
 * edit writes the new text to every file in the popup's view model and closes the enclosing popup;
 * any button click inside the control also closes it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel;
using Tekla.WPF;

namespace Tekla.Reviewer.UserInterface.Documents
{
    /// <summary>
    /// Control that represents selected documents.
    /// </summary>
    [TemplatePart(Name = ElementTags, Type = typeof(TextBox))]
    internal class DocumentPopup : ItemsControl
    {
        private const string ElementTags = "PART_Tags";

        #region Constructors

        static DocumentPopup()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DocumentPopup),
                new FrameworkPropertyMetadata(typeof(DocumentPopup)));
        }

        public DocumentPopup()
        {
            // Routed handlers catch edits and clicks bubbling up from any child in the template,
            // not only the tags box.
            AddHandler(Tekla.WPF.Controls.TransactionalTextBox.EditAcceptedEvent, new RoutedEventHandler(EditAccepted));
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
            
            // Filling the tags waits for Loaded, and SetCommonValues skips the work while no
            // template is set.
            Loaded += (s, e) =>
            {
                SetCommonValues();
            };
        }

        #endregion

        public override void OnApplyTemplate()
        {
            {
                base.OnApplyTemplate();

                var popupContent = this.FindParent<PropertiesPopupContent>();

                // When the tags box gains keyboard focus, focus first moves to the hosting popup
                // and then back to the box. This handler is wired only when the control sits in a
                // PropertiesPopupContent whose parent is a Popup.
                if (this.Template.FindName(ElementTags, this) is TextBox textBox &&
                    popupContent != null &&
                    popupContent.Parent is Popup popup)
                {
                    textBox.GotKeyboardFocus += (s, e) =>
                    {
                        Tekla.WPF.Shell.Shell.SetFocusToPopup((Popup)popupContent.Parent);
                        textBox.Focus();
                    };
                }
            }
        }

        #region Event Handlers

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            CloseParentPopup();
        }

        private void SetCommonValues()
        {
            if (Template != null)
            {
                // The set collects distinct tag strings, and one entry means all files agree. For
                // example, tags "a","a","a" give a count of 1 and pre-fill "a", while "a","b" give
                // 2 and leave the box untouched.
                HashSet<string> hash = new HashSet<string>();
                IEnumerable<DocumentFile> source = ItemsSource as IEnumerable<DocumentFile>;
                if (source != null && source.Any())
                {
                    foreach (DocumentFile file in source)
                    {
                        hash.Add(file.Tags);
                    }
                    TextBox tags = this.Template.FindName(ElementTags, this) as TextBox;
                    if (tags != null && hash.Count == 1)
                    {
                        tags.Text = hash.First();
                    }
                }
            }
        }

        private void EditAccepted(object sender, RoutedEventArgs e)
        {
            TextBox source = e.OriginalSource as TextBox;
            if (source != null)
            {
                PrimitivePopupVM<DocumentFile> itemsSource = DataContext as PrimitivePopupVM<DocumentFile>;
                string newValue = source.Text;
                // Every file in the view model gets the same tags, replacing whatever differing
                // values they had before.
                foreach (DocumentFile item in ((PopupVM<DocumentFile>)itemsSource).Items)
                {
                    item.Tags = newValue;
                }
                CloseParentPopup();
                // Marking the event handled stops the accepted edit from routing on to outer
                // elements.
                e.Handled = true;
            }
        }

        private void CloseParentPopup()
        {
            var content = this.FindParent<PropertiesPopupContent>();
            if (content != null && content.Parent is Popup)
            {
                ((Popup) content.Parent).IsOpen = false;
            }
        }

        #endregion
    }
}
