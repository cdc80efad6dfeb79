/*
 * Shows a bitmap in a 128 by 128 transparent popup through one ImageBrush, which every glass this
 * class builds paints with. By default the child is a silver-backed ellipse with a faint
 * crosshair. Setting Template replaces it with a Control that uses that template and has the brush
 * as Background. Update only swaps the brush's image, so the current child redraws without being
 * rebuilt.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using Tekla.WPF.Shell;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// A custom magnifier glass control.
    /// </summary>
    public class MagnifierGlass : Popup
    {
        /// <summary>
        /// Created once and shared by each child that CreateGlass builds, so images passed to
        /// Update appear in whichever glass is current.
        /// </summary>
        private readonly ImageBrush _brush;
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(MagnifierGlass),
                    new UIPropertyMetadata(null,
                        delegate(DependencyObject s, DependencyPropertyChangedEventArgs e)
                        {
                            var glass = s as MagnifierGlass;
                            // Every Template change, including a change back to null, rebuilds the
                            // child, and Width and Height are read at that moment.
                            if (glass != null) glass.Child = glass.CreateGlass();
                        }
                    )
                );

        /// <summary>
        ///Magnifier Glass constructor:
        /// </summary>
        public MagnifierGlass()
        {
            AllowsTransparency = true;
            Width = 128;
            Height = 128;
            _brush = new ImageBrush();
            Child = CreateGlass();
        }

        public void Update(System.Drawing.Bitmap bitmap)
        {
            // A null bitmap clears the image, leaving the silver backdrop visible in the default
            // glass.
            _brush.ImageSource = bitmap != null ? bitmap.ToBitmapSource() : null;
        }

        /// <summary>
        ///The control ControlTemplate property
        /// </summary>
        public ControlTemplate Template
        {
            get { return (ControlTemplate)GetValue(TemplateProperty); }
            set { SetValue(TemplateProperty, value); }
        }

        /// <summary>
        /// Determine which glass to use
        /// </summary>
        private FrameworkElement CreateGlass()
        {
            if (Template == null)
            {
                return MakeEllipse();
            }
            else
            {
                return MakeControl();
            }
        }

        /// <summary>
        /// Glass as control
        /// </summary>
        private FrameworkElement MakeControl()
        {
            return new Control
            {
                Width = Width,
                Height = Height,
                Background = _brush,
                Template = Template
            };
        }

        /// <summary>
        /// Glass as ellipse
        /// </summary>
        private FrameworkElement MakeEllipse()
        {
            Grid glass = new Grid
            {
                Width = Width,
                Height = Height,
            };

            // Drawn first, as the backdrop behind the image ellipse wherever the brush shows no
            // image.
            glass.Children.Add(new Ellipse
            {
                Fill = Brushes.Silver,

            });

            glass.Children.Add(new Ellipse
            {
                Fill = _brush,
                Stroke = Brushes.Black
            });

            // The crosshair lines span 10% to 90% of the size through the centre; at a width of
            // 128, the horizontal line runs from x 12.8 to 115.2 at y 64.
            glass.Children.Add(new Line
            {
                Stroke = Brushes.Black,
                Opacity = 0.4,
                StrokeThickness = 1,
                X1 = Width * 0.1,
                X2 = Width * 0.9,
                Y1 = Height / 2,
                Y2 = Height / 2
            });

            glass.Children.Add(new Line
            {
                Stroke = Brushes.Black,
                Opacity = 0.4,
                StrokeThickness = 1,
                X1 = Width / 2,
                X2 = Width / 2,
                Y1 = Height * 0.1,
                Y2 = Height * 0.9
            });

            return glass;
        }

    }
}
