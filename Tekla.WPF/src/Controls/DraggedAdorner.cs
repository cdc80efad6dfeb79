/*
 * Draws a dragged item as a faded copy over its adorned element and moves it by an offset. The
 * constructor adds the adorner to the given layer. SetPosition stores the offset and asks the
 * layer to update the adorned element, which lets WPF call GetDesiredTransform again. Dispose
 * removes the adorner from the layer, and with a null layer none of these steps show anything. The
 * single content presenter is the only visual child and is measured and arranged to the adorner's
 * size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// Shows a half-transparent copy of a dragged item, drawn with the given template, at the
    /// position last set relative to the adorned element.
    /// </summary>
    public class DraggedAdorner : Adorner, IDisposable
    {
        private readonly ContentPresenter contentPresenter;
        private readonly AdornerLayer adornerLayer;
        private double left;
        private double top;

        public DraggedAdorner( object dragDropData, DataTemplate dragDropTemplate, AdornerLayer adornerLayer, UIElement adornedElement )
            : base( adornedElement )
        {
            // Invisible to hit testing so that drag events reach the elements underneath.
            IsHitTestVisible = false;
            this.adornerLayer = adornerLayer;
            contentPresenter = new ContentPresenter { Content = dragDropData, ContentTemplate = dragDropTemplate, Opacity = 0.7 };
            // Registering the presenter as a visual child lets it render and take part in layout,
            // and the two overrides below report it.
            AddVisualChild( contentPresenter );
            if ( this.adornerLayer != null )
            {
                this.adornerLayer.Add( this );
            }
        }

        public void SetPosition( double x, double y )
        {
            left = x;
            top = y;
            if ( adornerLayer != null )
            {
                adornerLayer.Update( AdornedElement );
            }
        }

        public void Dispose()
        {
            if ( adornerLayer != null )
            {
                adornerLayer.Remove( this );
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild( int index )
        {
            return contentPresenter;
        }

        protected override Size MeasureOverride( Size constraint )
        {
            contentPresenter.Measure( constraint );
            return contentPresenter.DesiredSize;
        }

        protected override Size ArrangeOverride( Size finalSize )
        {
            contentPresenter.Arrange( new Rect( finalSize ) );
            return finalSize;
        }

        public override GeneralTransform GetDesiredTransform( GeneralTransform transform )
        {
            var result = new GeneralTransformGroup();
            result.Children.Add( base.GetDesiredTransform( transform ) );
            // The translation comes after the base transform, so the copy moves by (left, top)
            // from where the layer would otherwise place it; for example, SetPosition(10, 20)
            // shifts it 10 right and 20 down.
            result.Children.Add( new TranslateTransform( left, top ) );
            return result;
        }
    }
}
