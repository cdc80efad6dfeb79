/*
 * Base items control for popup content that closes its popup whenever any button inside it is
 * clicked. The bubbling Click event is handled here, and the popup closes only when a
 * PropertiesPopupContent ancestor sits directly inside a Popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Tekla.WPF;

namespace Tekla.Reviewer.UserInterface
{
    public abstract class ItemsPopup : ItemsControl
    {
        public ItemsPopup() : base()
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.OnButtonClick));
        }

        public void OnButtonClick(object sender, RoutedEventArgs e)
        {
            CloseParentPopup();
        }

        public void CloseParentPopup()
        {
            var propertiesParent = this.FindParent<PropertiesPopupContent>();
            if (propertiesParent != null && propertiesParent.Parent is Popup)
            {
                ((Popup)propertiesParent.Parent).IsOpen = false;
            }
        }
    }
}
