namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// Adorner that shows a circle at the point where the adorned element is pressed and held.
    /// </summary>
    public class PressAndHoldAdorner : Adorner
    {
        /// <summary>
        /// This style must exist in the application resources, because FindResource throws when the
        /// key is not found.
        /// </summary>
        private static readonly string PressAndHoldEllipseStyleKey = "PressAndHoldCircle";

        private readonly ContentControl _circle;

        /// <summary>
        /// Initializes a new instance of the <see cref="PressAndHoldAdorner"/> class.
        /// </summary>
        /// <param name="adornedElement">The adorned element.</param>
        /// <param name="point">The point at which the circle is centered.</param>
        public PressAndHoldAdorner(UIElement adornedElement, Point point)
            : base(adornedElement)
        {
            // Left and Top alignment make the margin an offset from the adorned element's top-left
            // corner.
            _circle = new ContentControl
                          {
                              HorizontalAlignment = HorizontalAlignment.Left,
                              VerticalAlignment = VerticalAlignment.Top,
                              Style = (Style)Application.Current.FindResource(PressAndHoldEllipseStyleKey)
                          };

            // Centres the circle on the point using the Width and Height set by the style. For
            // example, point (100, 80) with a 20 by 20 circle gives a margin of 90 left and 70
            // top.
            _circle.Margin = new Thickness(point.X - _circle.Width / 2, point.Y - _circle.Height / 2, 0, 0);
            AddVisualChild(_circle);
        }

        /// <summary>
        /// The circle is the only visual child, and GetVisualChild returns it for any index.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// The circle is given the full adorner area, and its margin places it within that area.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            _circle.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _circle.Measure(constraint);
            return constraint;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _circle;
        }
    }
}
