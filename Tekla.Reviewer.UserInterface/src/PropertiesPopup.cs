/*
 * A popup that opens immediately or after a delay. It closes itself when a modal window appears,
 * or when the user scrolls, middle-clicks, or releases the left button on it. Two dispatcher
 * timers share the work: the show timer opens it once, and the auto-close timer, restarted on each
 * opening, checks every half second for a modal window. Hide stops both timers before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using Tekla.WPF.Shell;

namespace Tekla.Reviewer.UserInterface
{
    /// <summary>
    /// A popup-like control.
    /// </summary>
    public partial class PropertiesPopup : Popup
    {
        #region Fields

        /// <summary>
        /// Delay timer for Show. Each delayed Show call overwrites its interval, so the 0.5 s here
        /// lasts only until the first such call.
        /// </summary>
        private readonly DispatcherTimer showTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(0.5) };
        /// <summary>
        /// Polling timer that runs while the popup is open; Closed and Hide both stop it.
        /// </summary>
        private readonly DispatcherTimer autoCloseTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(0.5) };

        #endregion

        #region Constructors

        public PropertiesPopup()
        {
            InitializeComponent();
            
            // StaysOpen false lets WPF close the popup when the mouse is clicked outside it.
            this.StaysOpen = false;

            this.showTimer.Tick += (s, e) =>
            {
                this.IsOpen = true;
                this.showTimer.Stop();
                this.autoCloseTimer.Start();

                Tekla.WPF.Shell.Shell.SetFocusToPopup(this);
            };

            this.autoCloseTimer.Tick += (s, e) =>
            {
                if (Tekla.WPF.Shell.Shell.AnyModalWindow())
                {
                    this.Hide();
                }
            };
            // The poll starts at construction, before the popup has ever opened.
            this.autoCloseTimer.Start();

            // Every close path, including clicks outside, stops the polling.
            this.Closed += (s, e) => this.autoCloseTimer.Stop();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Creates new instance of <see cref="PropertiesPopup"/> and shows it with the specified props.
        /// </summary>
        /// <param name="targetElement">Element above the popup will be shown.</param>
        /// <param name="dataContext">Data context of the shown popup.</param>
        /// <returns>Instance of <see cref="PropertiesPopup"/>.</returns>
        public static PropertiesPopup ShowPopup(FrameworkElement targetElement, object dataContext)
        {
            if (dataContext != null)
            {
                var popup = new PropertiesPopup();
                popup.DataContext = dataContext;
                popup.Placement = PlacementMode.Custom;
                popup.PlacementTarget = targetElement;
                // Custom placement puts the popup's top edge at the mouse position within the
                // target, centred horizontally. For example, with the mouse at (100, 40) and a
                // popup 200 wide, the point becomes (0, 40) before the offset is added.
                popup.CustomPopupPlacementCallback = (popupSize, targetSize, offset) =>
                {
                    var point = new Point(
                    Mouse.GetPosition(targetElement).X,
                    Mouse.GetPosition(targetElement).Y);

                    point.Offset(-popupSize.Width / 2.0, 0);
                    point.Offset(offset.X, offset.Y);

                    return new[] { new CustomPopupPlacement(point, PopupPrimaryAxis.None) };
                };
                popup.Show();
                return popup;
            }
            return null;
        }

        #endregion
        
        #region Protected Methods

        /// <inheritdoc/>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            this.Hide();
        }

        /// <inheritdoc/>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Only the middle button closes the popup on press; left-button release is handled
            // separately below.
            if (e.MiddleButton.HasFlag(MouseButtonState.Pressed))
            {
                this.Hide();
            }
        }

        /// <inheritdoc/>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            this.Hide();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Shows this instance of <see cref="PropertiesPopup"/>.
        /// </summary>
        /// <param name="delaySeconds">Delay in seconds before the popup opens.</param>
        public void Show(double delaySeconds = 0)
        {
            // Calls while the popup is already open do nothing, so a pending delay is not
            // restarted.
            if (!this.IsOpen)
            {
                if (delaySeconds > 0)
                {
                    // For example, Show(1.5) opens the popup after one and a half seconds, unless
                    // Hide runs first and stops the timer.
                    this.showTimer.Interval = TimeSpan.FromSeconds(delaySeconds);
                    this.showTimer.Start();

                }
                else
                {
                    this.IsOpen = true;
                    this.showTimer.Stop();
                    this.autoCloseTimer.Start();

                    Tekla.WPF.Shell.Shell.SetFocusToPopup(this);
                }
            }
        }

        /// <summary>
        /// Hides this instance of <see cref="PropertiesPopup"/>.
        /// </summary>
        public void Hide()
        {
            this.showTimer.Stop();
            this.autoCloseTimer.Stop();

            if (this.IsOpen)
            {
                this.IsOpen = false;
            }
        }

        #endregion
    }
}
