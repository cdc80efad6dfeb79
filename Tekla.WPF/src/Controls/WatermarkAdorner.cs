/*
 * Draws a watermark object at half opacity over a control, as the adorner's only visual child. The
 * content is offset by the control's left and top margin plus padding, so it starts where the
 * control's own content would. It is centred instead for items controls other than combo boxes.
 * Its Visibility follows the control's IsVisible, and the adorner is not hit-testable, so clicks
 * reach the control underneath.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Adorner that shows a semi-transparent watermark over the adorned control.
    /// </summary>
    internal class WatermarkAdorner : Adorner
    {
        #region Fields
        /// <summary>
        /// The one visual child, which holds the watermark. Its margin supplies the offset inside
        /// the adorned area.
        /// </summary>
        private readonly ContentPresenter _content;  
        #endregion

        #region Constructors
        public WatermarkAdorner(Control adornedControl, Object watermark)
            : base(adornedControl)
        {
            if (adornedControl == null) { throw new ArgumentNullException("adornedControl"); }

            // ReSharper disable DoNotCallOverridableMethodsInConstructor
            IsHitTestVisible = false;
            // ReSharper restore DoNotCallOverridableMethodsInConstructor
            _content = new ContentPresenter
                {
                    Content = watermark,
                    Opacity = 0.5,
                    Margin = new Thickness(adornedControl.Margin.Left + adornedControl.Padding.Left,
                                           adornedControl.Margin.Top + adornedControl.Padding.Top,
                                           0, 0)
                };
            // Center items controls watermark and it won't work well with combo box.
            if (adornedControl is ItemsControl && !(adornedControl is ComboBox))
            {
                // Plain items controls get a centred watermark. Combo boxes keep the top-left
                // offset, matching where their text appears.
                _content.VerticalAlignment = VerticalAlignment.Center;
                _content.HorizontalAlignment = HorizontalAlignment.Center;
            }

            // when the adorned control is hidden, hide the adorner too.
            var binding = new Binding("IsVisible") { Source = adornedControl, Converter = new BooleanToVisibilityConverter() };
            // BooleanToVisibilityConverter maps IsVisible true to Visible and false to Collapsed,
            // so a hidden control also hides its watermark.
            SetBinding(VisibilityProperty, binding);
        }
        #endregion

        #region Protected Methods
        protected override Size MeasureOverride(Size constraint)
        {
            // The constraint is ignored. The content is measured against the adorned element's
            // rendered size, and that same size is reported so the adorner covers the element
            // exactly.
            _content.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The content fills the whole final rectangle, and its margin places the watermark
            // inside it.
            _content.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // Only index 0 is valid, which matches VisualChildrenCount of 1.
            if (index != 0) { throw new IndexOutOfRangeException(); }
            return _content;
        }

        protected override Int32 VisualChildrenCount
        {
            get { return 1; }
        }
        #endregion
    }
}
