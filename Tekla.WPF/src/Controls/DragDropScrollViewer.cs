/*
 * Gives possibility to auto scroll scroll viewer in drag drop operation beside normal wheel scrolling.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Auto-scrolls while a drag is under way, and turns the mouse wheel into horizontal scrolling
    /// when a horizontal scroll bar is shown. Drag-over events record the pointer position. Each
    /// QueryContinueDrag check asks GetScrollDirection whether that point lies in an edge band, and
    /// if so a 10 ms DispatcherTimer moves the offset toward that edge on every tick, speeding up
    /// as it goes. The timer stops and the stored pointer is cleared when the drag ends, when the
    /// pointer leaves the bands, when a scroll limit is reached, or when a touch goes down or up.
    /// </summary>
    public class DragDropScrollViewer : ScrollViewer
    {
        #region private & public const

        /// <summary>
        /// Width of the edge band that triggers auto-scroll; GetScrollDirection caps it at a
        /// quarter of the control's size.
        /// </summary>
        private const double ScrollMarginThickness = 40;
        /// <summary>
        /// Added to the speed on each tick: starting at 1, the speed reaches 10 after 90 ticks,
        /// about 0.9 s at the 10 ms interval.
        /// </summary>
        private const double ScrollAcceleration = 0.1;
        private const double MinScrollSpeed = 1.0;
        private const double MaxScrollSpeed = 10.0;

        #endregion

        #region private fields

        /// <summary>
        /// Offset step applied on each tick; it is reset to MinScrollSpeed only when the timer
        /// starts from stopped.
        /// </summary>
        private double scrollSpeed;
        /// <summary>
        /// Last drag-over position relative to this control. It is null after a stop, and
        /// GetScrollDirection then reads the system cursor instead.
        /// </summary>
        private Point? pointer;
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(10) };

        #endregion

        #region Constructor
        public DragDropScrollViewer()
        {
            // The direction is re-evaluated on every tick, so moving out of the band stops
            // scrolling on the next tick through the default branch.
            timer.Tick += (param0, param1) =>
            {
                var offset = 0.0;
                switch (GetScrollDirection())
                {
                    case ScrollDirection.Up:
                        // Offsets are clamped at 0, and the timer stops once the new offset
                        // reaches either end of the range; scrolling up from 3 at speed 5 lands on
                        // 0 and stops.
                        offset = Math.Max(0, VerticalOffset - scrollSpeed);
                        ScrollToVerticalOffset(offset);
                        if (offset >= ScrollableHeight || offset <= 0) StopScrolling();
                        break;
                    case ScrollDirection.Down:
                        offset = Math.Max(0, VerticalOffset + scrollSpeed);
                        ScrollToVerticalOffset(offset);
                        if (offset >= ScrollableHeight || offset <= 0) StopScrolling();
                        break;
                    case ScrollDirection.Left:
                        offset = Math.Max(0, HorizontalOffset - scrollSpeed);
                        ScrollToHorizontalOffset(offset);
                        if (offset >= ScrollableWidth || offset <= 0) StopScrolling();
                        break;
                    case ScrollDirection.Right:
                        offset = Math.Max(0, HorizontalOffset + scrollSpeed);
                        ScrollToHorizontalOffset(offset);
                        if (offset >= ScrollableWidth || offset <= 0) StopScrolling();
                        break;
                    default:
                        StopScrolling();
                        break;
                }
                scrollSpeed = Math.Max(MinScrollSpeed, Math.Min(scrollSpeed + ScrollAcceleration, MaxScrollSpeed));
            };
        }

        #endregion

        #region protected methods

        /// <summary>
        /// With a horizontal bar shown, the wheel moves one line sideways (a negative Delta goes
        /// right) and is marked handled, so no vertical scroll happens. Otherwise the event is left
        /// for normal vertical wheel scrolling.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);

            if (ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
                if (e.Delta < 0)
                {
                    LineRight();
                }
                else
                {
                    LineLeft();
                }
                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Raised repeatedly during a drag whose source lies inside this control, so this is what
        /// starts the timer. Any action other than Continue, such as a drop or a cancel, stops it.
        /// </summary>
        protected override void OnPreviewQueryContinueDrag(QueryContinueDragEventArgs e)
        {
            base.OnPreviewQueryContinueDrag(e);
            if (e.Action == DragAction.Continue && GetScrollDirection() != ScrollDirection.None)
            {
                StartScrolling();
            }
            else
            {
                StopScrolling();
            }
        }

        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            base.OnPreviewDragOver(e);

            // Stored so each timer tick uses the latest drag position; the event is left unhandled
            // so elements inside still receive it.
            pointer = e.GetPosition(this);
            e.Handled = false;
        }

        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            // Use OnPreviewTouchUp because when this control is inside other scrollviewer,
            // that other scrollviewer only worked if this method called OnPreviewTouchUp.
            base.OnPreviewTouchUp(e);
            StopScrolling();
            e.Handled = false;
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            base.OnPreviewTouchUp(e);
            StopScrolling();
            e.Handled = false;
        }

        #endregion

        #region private methods
        
        /// <summary>
        /// The IsEnabled guard keeps repeated calls from resetting the built-up speed.
        /// </summary>
        private void StartScrolling()
        {
            if (!timer.IsEnabled)
            {
                scrollSpeed = MinScrollSpeed;
                timer.Start();
            }
        }

        private void StopScrolling()
        {
            timer.Stop();
            pointer = null;
        }

        /// <summary>
        /// Returns None when the control isn't loaded, when the point is outside its bounds, or
        /// when no visible bar matches the band. Horizontal bands are tested first, so a corner
        /// reports Left or Right.
        /// </summary>
        private ScrollDirection GetScrollDirection()
        {
            // mouse in window
            if (IsLoaded)
            {
                var rect = new Rect(RenderSize);
                var point = pointer ?? GetCursorPosition();
                if (rect.Contains(point))
                {
                    // scroll horizontal
                    if (ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                    {
                        // A 100-wide control gets a band of 25, and a 400-wide one gets 40.
                        var scrollMarginRight = Math.Min(rect.Width / 4, ScrollMarginThickness);
                        var scrollMarginLeft = Math.Min(rect.Width / 4, ScrollMarginThickness);

                        if (point.X <= scrollMarginLeft)
                        {
                            // The mouse is within the left scroll margin.
                            return ScrollDirection.Left;
                        }
                        else if (point.X >= rect.Width - scrollMarginRight)
                        {
                            // The mouse is within the right scroll margin.
                            return ScrollDirection.Right;
                        }
                    }

                    // scroll vertical
                    if (ComputedVerticalScrollBarVisibility == Visibility.Visible)
                    {
                        var scrollMarginTop = Math.Min(rect.Height / 4, ScrollMarginThickness);
                        var scrollMarginBottom = Math.Min(rect.Height / 4, ScrollMarginThickness);

                        if (point.Y <= scrollMarginTop)
                        {
                            // The mouse is within the top scroll margin.
                            return ScrollDirection.Up;
                        }
                        else if (point.Y >= rect.Height - scrollMarginBottom)
                        {
                            // The mouse is within the bottom scroll margin.
                            return ScrollDirection.Down;
                        }
                    }
                }
            }

            return ScrollDirection.None;
        }

        [DllImport("user32.dll")]
        static extern bool GetCursorPos(out Win32Point point);

        [DllImport("user32.dll")]
        static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point point);

        /// <summary>
        /// Converts the screen cursor to the hosting window's client coordinates, then subtracts
        /// this control's origin within the root visual.
        /// </summary>
        private Point GetCursorPosition()
        {
            Win32Point w32Mouse;
            GetCursorPos(out w32Mouse);

            var source = PresentationSource.FromVisual(this) as HwndSource;
            ScreenToClient(source.Handle, ref w32Mouse);

            var originToElement =
            TransformToAncestor((Visual)source.RootVisual)
               .Transform(new Point(0, 0));

            return new Point(w32Mouse.X - originToElement.X, w32Mouse.Y - originToElement.Y);

        }

        /// <summary>
        /// Two sequential 32-bit integers, matching the Win32 POINT layout that the imported
        /// functions fill.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        };

        #region private Enum
        /// <summary>
        /// Scroll direction enum
        /// </summary>
        private enum ScrollDirection
        {
            None,
            Left,
            Right,
            Up,
            Down
        }
        #endregion
        #endregion
    }
}
