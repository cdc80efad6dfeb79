/*
 * Draws a light gray line along one side of the adorned element, with a small filled triangle at
 * each end, to mark a drop position. The constructor adds the marker to the given adorner layer
 * and Dispose removes it. PanelOrientation and InsertAfter choose which side is drawn; they are
 * plain properties, so the caller must call InvalidateVisual after changing them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using UIElement = System.Windows.UIElement;

namespace Tekla.WPF.Controls
{
    public class InsertionAdorner : Adorner, IDisposable
    {
        private static readonly Pen Pen = new Pen
        {
            Brush = Brushes.LightGray,
            Thickness = 2
        };

        private static readonly PathGeometry Triangle;

        private readonly AdornerLayer adornerLayer;

        static InsertionAdorner()
        {
            // Pen and Triangle are frozen once and shared by every instance; frozen objects cannot
            // change and may be used from any thread.
            Pen.Freeze();

            // The triangle's points are (5, 0), (0, -5) and (0, 5): the tip sits 5 units along +x
            // from a 10-unit base on the y axis. The segments are unstroked, and DrawGeometry
            // fills the triangle with the pen's brush and no outline.
            LineSegment lineSegment1 = new LineSegment( new Point( 0, -5 ), false );
            lineSegment1.Freeze();

            LineSegment lineSegment2 = new LineSegment( new Point( 0, 5 ), false );
            lineSegment2.Freeze();

            PathFigure pathFigure = new PathFigure { StartPoint = new Point( 5, 0 ) };
            pathFigure.Segments.Add( lineSegment1 );
            pathFigure.Segments.Add( lineSegment2 );
            pathFigure.Freeze();

            Triangle = new PathGeometry();
            Triangle.Figures.Add( pathFigure );
            Triangle.Freeze();
        }

        public InsertionAdorner( AdornerLayer adornerLayer, UIElement adornedElement )
            : base( adornedElement )
        {
            // Not hit-testable, so the marker never becomes the OriginalSource of drag events and
            // cannot hide the item beneath it.
            IsHitTestVisible = false;
            this.adornerLayer = adornerLayer;
            // Without an adorner layer, the marker is never shown and Dispose does nothing.
            if ( this.adornerLayer != null )
            {
                this.adornerLayer.Add( this );
            }
        }

        public void Dispose()
        {
            if ( adornerLayer != null )
            {
                adornerLayer.Remove( this );
            }
        }

        protected override void OnRender( DrawingContext drawingContext )
        {
            Point start, end;
            GetEndPoints( out start, out end );
            drawingContext.DrawLine( Pen, start, end );
            // The rotations turn both triangles inward along the line. In Vertical, 90 points the
            // top one down and -90 points the bottom one up; otherwise 0 points the left one right
            // and 180 points the right one left.
            if ( PanelOrientation == Orientation.Vertical )
            {
                DrawTriangle( drawingContext, start, 90 );
                DrawTriangle( drawingContext, end, -90 );
            }
            else
            {
                DrawTriangle( drawingContext, start, 0 );
                DrawTriangle( drawingContext, end, 180 );
            }
        }

        private void DrawTriangle( DrawingContext drawingContext, Point origin, double angle )
        {
            // The translate is pushed before the rotate, so the triangle turns about its own
            // origin and is then moved to the line end; each push needs one Pop.
            drawingContext.PushTransform( new TranslateTransform( origin.X, origin.Y ) );
            drawingContext.PushTransform( new RotateTransform( angle ) );
            drawingContext.DrawGeometry( Pen.Brush, null, Triangle );
            drawingContext.Pop();
            drawingContext.Pop();
        }

        private void GetEndPoints( out Point endPoint1, out Point endPoint2 )
        {
            endPoint1 = new Point();
            endPoint2 = new Point();

            double width = AdornedElement.RenderSize.Width;
            double height = AdornedElement.RenderSize.Height;

            if ( PanelOrientation == Orientation.Vertical )
            {
                endPoint2.Y = height;
                if ( InsertAfter )
                {
                    endPoint1.X = width;
                    endPoint2.X = width;
                }
            }
            else
            {
                endPoint2.X = width;
                if ( InsertAfter )
                {
                    endPoint1.Y = height;
                    endPoint2.Y = height;
                }
            }
        }

        public Orientation PanelOrientation { get; set; }

        public bool InsertAfter { get; set; }
    }
}
