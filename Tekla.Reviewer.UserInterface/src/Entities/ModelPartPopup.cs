/*
 * Popup content for model parts, whose default style is looked up by its own type. Any button
 * click inside it closes the Popup that hosts its PropertiesPopupContent ancestor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Tekla.Reviewer.Primitives;
using Tekla.WPF;

namespace Tekla.Reviewer.UserInterface.Entities
{
    /// <summary>
    /// Control that represents model part popup content.
    /// </summary>
    internal class ModelPartPopup : ItemsControl
    {
        #region Constructors

        static ModelPartPopup()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ModelPartPopup),
                new FrameworkPropertyMetadata(typeof(ModelPartPopup)));
        }

        public ModelPartPopup()
        {
            // Handling ButtonBase.ClickEvent at this level catches clicks from every button in the
            // template, so each of them runs CloseParentPopup.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        #endregion

        #region Event Handlers

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            CloseParentPopup();
        }

        private void CloseParentPopup()
        {
            var content = this.FindParent<PropertiesPopupContent>();
            // Outside a PropertiesPopupContent hosted by a Popup, nothing happens.
            if (content != null && content.Parent is Popup)
            {
                ((Popup)content.Parent).IsOpen = false;
            }
        }

        #endregion
    }
}
