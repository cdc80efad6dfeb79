/*
 * Renders a picture of one of the main window's views for a multi-binding. The first bound value
 * picks the view type and the imported MainWindowView looks the view up. The project workspace
 * view is captured through MainWindowView.ToBitmap; any other view is drawn through a visual brush
 * into a 96 DPI bitmap at its current render size. Null is returned when the inputs do not fit,
 * the view is not found or it has no size. Converting back is not supported.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Tekla.Reviewer.UserInterface.ProjectWorkspace;
using Tekla.Reviewer.UserInterface.Shell;
using Tekla.Reviewer.ViewModel.Shell;
using Tekla.WPF;
using Tekla.WPF.Shell;

namespace Tekla.Reviewer.UserInterface.Converters
{
    [Export(typeof(ConvertMainWindowViewTypeToBitmapSource))]
    public sealed class ConvertMainWindowViewTypeToBitmapSource : IMultiValueConverter
    {
        [Import(typeof(MainWindowView))]
        internal MainWindowView MainWindowView { get; set; }

        [Import(typeof(ModelView))]
        internal ModelView ModelView { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[1] only has to be non-null, as its content is not read, but a change to it
            // makes the binding call Convert again.
            if (values.Length > 1 && values[1] != null && values[0] is MainWindowViewType)
            {
                var view = GetView((MainWindowViewType)values[0]);
                if (view != null)
                {
                    BitmapSource bitmap = null;
                    if ((MainWindowViewType)values[0] == MainWindowViewType.ProjectWorkspace)
                    {
                        bitmap = MainWindowView.ToBitmap(false).ToBitmapSource();
                    }
                    else
                    {
                        bitmap = GetRenderedBitmapSourceOfControl(view, 96d, 96d);
                    }
                    return bitmap;
                }
            }
            return null;
        }

        private Control GetView(MainWindowViewType type)
        {
            // Null when the import is absent or the view found is not a Control.
            if(MainWindowView != null)
                return MainWindowView.GetView(type) as Control;

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static BitmapSource GetRenderedBitmapSourceOfControl(FrameworkElement element, double dpiX, double dpiY)
        {
            if (element == null)
                return null;

            Size size = element.RenderSize;

            // Uses the current RenderSize, so a control that has never been laid out gives no
            // bitmap.
            if ((int)size.Width < 1 || (int)size.Height < 1)
                return null;
            // The cast truncates, so a render size of 120.7 by 80.4 gives a 120 by 80 pixel
            // bitmap.
            RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)size.Width, (int)element.RenderSize.Height, dpiX, dpiY, PixelFormats.Pbgra32);

            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            using (drawingContext)
            {
                // Drawing the element through a VisualBrush into a rectangle at the origin places
                // it at the bitmap's top-left corner, whatever its offset within its parent.
                var visualBrush = new VisualBrush(element);
                var rect = new Rect(new Point(0, 0), new Point(element.RenderSize.Width, element.RenderSize.Height));
                drawingContext.DrawRectangle(visualBrush, null, rect);
            }

            renderTarget.Render(drawingVisual);

            return renderTarget;
        }
    }
}
