/*
 * Shows one shared properties popup below whichever element the mouse is over, using that
 * element's data context as the popup content. Entering the control and every mouse move
 * re-evaluate the element under the cursor. Leaving the control hides the popup unless the pointer
 * has moved onto the popup itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Tekla.Reviewer.UserInterface
{
    /// <summary>
    /// Represents a items control that shows <see cref="PropertiesPopup"/> on mouse hover.
    /// </summary>
    public class CustomItemsControl : ItemsControl
    {
        #region Fields

        /// <summary>
        /// There is one popup per control, reused for every hovered item; only its data context and
        /// target change.
        /// </summary>
        private readonly PropertiesPopup popup;

        #endregion

        #region Constructors

        public CustomItemsControl()
        {
            this.popup = new PropertiesPopup();

            this.MouseEnter += (s, e) =>
            {
                ShowPopup();
            };

            this.MouseMove += (s, e) =>
            {
                ShowPopup();
            };

            this.MouseLeave += (s, e) =>
            {
                // Moving from the control onto the popup keeps it open, so the user can interact
                // with its contents.
                if (!Popup.IsMouseOver)
                {
                    Popup.Hide();
                }
            };
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Item properties-popup.
        /// </summary>
        public PropertiesPopup Popup
        {
            get { return this.popup; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The method to call when the popup must be shown.
        /// </summary>
        protected virtual void ShowPopup(FrameworkElement targetElement, object targetObject)
        {
            // Switching to a different object closes the popup first. Show does nothing while the
            // popup is already open, so without this Hide the popup would not reopen at the new
            // target.
            if (this.Popup.DataContext != targetObject)
            {
                this.Popup.Hide();
            }
            if (targetObject != null)
            {
                this.Popup.Placement = PlacementMode.Bottom;
                this.Popup.PlacementTarget = targetElement;
                this.Popup.DataContext = targetObject;
                this.Popup.HorizontalOffset = 0;
                this.Popup.VerticalOffset = 0;
                this.Popup.Show();
            }
        }

        #endregion

        #region Private Methods

        private void ShowPopup()
        {
            // Mouse.DirectlyOver is the innermost element under the pointer. A pointer over no
            // FrameworkElement, or over an element without a data context, hides the popup.
            if (Mouse.DirectlyOver is FrameworkElement element)
            {
                var dataContext = element.DataContext;

                if (dataContext != null)
                {
                    ShowPopup(element, dataContext);
                }
                else
                {
                    Popup.Hide();
                }
            }
            else
            {
                Popup.Hide();
            }
        }

        #endregion
    }
}
