/*
 * An items control shown inside a properties popup that closes that popup when any button within
 * it is clicked.
 */
namespace Tekla.Reviewer.UserInterface.Entities {
	using System.Windows;
	using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;
    using Tekla.Reviewer.UserInterface.ProjectWorkspace;
    using Tekla.WPF;

    class SelectableEntityPopup : ItemsControl {
		static SelectableEntityPopup() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectableEntityPopup), new FrameworkPropertyMetadata(typeof(SelectableEntityPopup)));
		}

		public SelectableEntityPopup() {
            // Click is a bubbling routed event, so this one handler catches clicks from buttons
            // anywhere in the item templates.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
		}

        private void OnButtonClick(object sender, RoutedEventArgs e) {
            CloseParentPopup();
        }

        private void CloseParentPopup() {

            // This closes the popup only when a PropertiesPopupContent ancestor exists and its
            // Parent is a Popup; otherwise the click does nothing more.
            var parent = this.FindParent<PropertiesPopupContent>();
            if (parent != null)
            {
                var popup = parent.Parent as Popup;
                if (popup != null)
                    popup.IsOpen = false;
            }
        }
    }
}
