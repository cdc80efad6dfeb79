/*
 * Lets the user reorder a ListView's items by dragging them with the left mouse button. A press on
 * an item records the item and the start point. A move past the system drag distance starts a drag
 * that carries the item under a per-instance format. Drag-over draws an insertion marker and a
 * copy of the item, and drop moves the data item within the underlying IList. pickedItem, the two
 * adorners and formatKey are the state these handlers share, and drags without this control's
 * format fall through to ListView's own handling.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Tekla.WPF.Controls
{
    [TemplatePart( Name = PartScrollViewer, Type = typeof ( ScrollViewer ) )]
    public class DragDropListView : ListView
    {
        private const string PartScrollViewer = "PART_ScrollViewer";

        /// <summary>
        /// Both startPoint and the later move position come from GetPosition(null), so they share
        /// one coordinate space.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Set on mouse down and cleared on mouse up or when the drag starts; a drag can start only
        /// while it is set.
        /// </summary>
        private ListViewItem pickedItem;
        private DraggedAdorner draggedAdorner;
        private InsertionAdorner insertionAdorner;

        private static int formatKeyCounter;
        /// <summary>
        /// Interlocked.Increment gives every instance its own number, so formatKey differs between
        /// lists and a drag from another DragDropListView is not treated as a reorder here.
        /// </summary>
        private readonly string formatKey = "DragDropListView" + Interlocked.Increment(ref formatKeyCounter);

        public DragDropListView()
        {
            AllowDrop = true;
        }

        /// <summary>
        /// Called when template has been applied.
        /// Overridden.
        /// Supports mouse wheel scrolling.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var scrollViewer = Template.FindName( PartScrollViewer, this ) as ScrollViewer;
            if ( scrollViewer != null )
            {
                // Vertical scrolling wins when both bars may show. Horizontal scrolling is used
                // only when the vertical bar is hidden or disabled. Delta is subtracted as is, so one
                // wheel notch of 120 changes the offset by 120.
                PreviewMouseWheel += ( s, e ) =>
                {
                    if ( scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Visible ||
                       scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Auto )
                    {
                        scrollViewer.ScrollToVerticalOffset( scrollViewer.VerticalOffset - e.Delta );
                        e.Handled = true;
                    }
                    else if ( scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Visible ||
                        scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Auto )
                    {
                        scrollViewer.ScrollToHorizontalOffset( scrollViewer.HorizontalOffset - e.Delta );
                        e.Handled = true;
                    }
                };
            }
        }

        protected override void OnPreviewMouseDown( MouseButtonEventArgs e )
        {
            // A drag can start inside an item but not from a TextBox within it. It only starts
            // when ItemsSource is null, an IList, or a collection view over an IList, because
            // other sources cannot be reordered here.
            if ( IsSourceElementDraggable( e.OriginalSource ) )
            {
                var itemsSource = ItemsSource;
                if( itemsSource == null || itemsSource is IList ||
                    ( itemsSource is ICollectionView && ( ( ICollectionView )itemsSource ).SourceCollection is IList ) )
                { 
                    pickedItem = ( e.OriginalSource as DependencyObject ).FindParent<ListViewItem>();
                    startPoint = e.GetPosition( null );
                }
            }
            base.OnPreviewMouseDown( e );
        }

        protected override void OnPreviewMouseUp( MouseButtonEventArgs e )
        {
            // Releasing the button clears pickedItem, so a later move without a fresh press cannot
            // start a drag.
            pickedItem = null;
            base.OnPreviewMouseUp( e );
        }

        protected override void OnPreviewMouseMove( MouseEventArgs e )
        {
            // All four must hold: an item was picked, the left button is still down, the pointer
            // is not over a TextBox, and the pointer has moved more than the system minimum on at
            // least one axis.
            if ( pickedItem != null && e.LeftButton == MouseButtonState.Pressed &&
                IsSourceElementDraggable( e.OriginalSource ) && DraggedFarEnough( e.GetPosition( null ) - startPoint ) )
            {
                DataObject dataObject = new DataObject( formatKey, pickedItem );
                // pickedItem is cleared before DoDragDrop, which blocks until the drag ends, so
                // moves raised during or after the drag cannot start a second one.
                pickedItem = null;
                DragDrop.DoDragDrop( this, dataObject, DragDropEffects.Move );
            }
            base.OnPreviewMouseMove( e );
        }

        protected override void OnPreviewDragOver( DragEventArgs e )
        {
            ListViewItem dragSource = GetDragSource( e );
            ListViewItem dropTarget = GetDropTarget( e );
            // The source is known only for drags started by this same list; the target is the item
            // under the pointer, or the last item.
            if ( dragSource != null && dropTarget != null )
            {
                if ( dragSource == dropTarget )
                {
                    e.Effects = DragDropEffects.None;
                    RemoveAdorners();
                }
                else
                {
                    var adornerLayer = AdornerLayer.GetAdornerLayer( dropTarget );

                    // The adorners are created once and then reused. Each pass recomputes only
                    // InsertAfter, and InvalidateVisual redraws the marker on the new side.
                    if ( insertionAdorner == null )
                    {
                        insertionAdorner = new InsertionAdorner( adornerLayer, dropTarget )
                                               {
                                                   PanelOrientation = GetPanelOrientation( dropTarget ),
                                                   InsertAfter = InsertAfter( dropTarget, e )
                                               };
                    }
                    else
                    {
                        insertionAdorner.InsertAfter = InsertAfter( dropTarget, e );
                        insertionAdorner.InvalidateVisual();
                    }

                    if ( draggedAdorner == null )
                    {
                        draggedAdorner = new DraggedAdorner( GetValue( dragSource ), ItemTemplate, adornerLayer, dropTarget );
                    }
                    Point dragPosition = e.GetPosition( dropTarget );
                    draggedAdorner.SetPosition( dragPosition.X, dragPosition.Y );
                }
                // Marked handled so the bubbling DragOver does not run for drags this control
                // manages.
                e.Handled = true;
            }
            else
            {
                base.OnPreviewDragOver( e );
            }
        }

        protected override void OnPreviewDragLeave( DragEventArgs e )
        {
            // With both adorners removed, the next drag-over builds them again against whichever
            // item is then under the pointer.
            RemoveAdorners();
            base.OnPreviewDragLeave( e );
        }


        protected override void OnPreviewDrop( DragEventArgs e )
        {
            ListViewItem dragSource = GetDragSource( e );
            ListViewItem dropTarget = GetDropTarget( e );
            if ( dragSource != null && dropTarget != null )
            {
                // The list reordered is the collection view's source, else ItemsSource as an
                // IList, else Items itself when no ItemsSource is set.
                IList list = ItemsSource is ICollectionView
                                 ? ( ( ICollectionView )ItemsSource ).SourceCollection as IList
                                 : ItemsSource as IList;
                if ( list == null )
                {
                    list = Items;
                }
                object item = GetValue( dragSource );
                object target = GetValue( dropTarget );
                // A list whose size cannot change, such as an array, is left as it is.
                if ( list.IsFixedSize )
                {
                    RemoveAdorners();
                    return;
                }
                // Removing first makes IndexOf return positions after removal. With [A, B, C, D]
                // and A dropped on the lower half of C, removal gives [B, C, D], C is at index 1,
                // inserting after makes it 2, and the result is [B, C, A, D]. Remove takes out the
                // first equal element, so with duplicate values that one is moved.
                list.Remove( item );
                int index = list.IndexOf( target );
                // If the target is not found after removal, the item is appended at the end.
                if ( index >= 0 )
                {
                    if ( InsertAfter( dropTarget, e ) )
                    {
                        ++index;
                    }
                    list.Insert( index, item );
                }
                else
                {
                    list.Add( item );
                }

                RemoveAdorners();

                // Selection follows the moved item to its new index in the list.
                SelectedIndex = list.IndexOf( item );
            }
            else
            {
                base.OnPreviewDrop( e );
            }
        }

        private ListViewItem GetDragSource( DragEventArgs e )
        {
            // Returns null for data not made by this instance, which sends such drags to the base
            // handlers.
            return e.Data.GetData( formatKey ) as ListViewItem;
        }

        private ListViewItem GetDropTarget( DragEventArgs e )
        {
            var listViewItem = ContainerFromElement( e.OriginalSource as DependencyObject ) as ListViewItem;
            // Space outside any item, such as below the last row, resolves to the last item's
            // container, so a drop there lands next to the last item.
            if ( listViewItem == null && Items.Count > 0 )
            {
                listViewItem = ItemContainerGenerator.ContainerFromIndex( Items.Count - 1 ) as ListViewItem;
            }
            return listViewItem;
        }

        private object GetValue( ListViewItem listViewItem )
        {
            return listViewItem == null ? null : ItemContainerGenerator.ItemFromContainer( listViewItem );
        }

        private void RemoveAdorners()
        {
            if ( insertionAdorner != null )
            {
                insertionAdorner.Dispose();
                insertionAdorner = null;
            }
            if ( draggedAdorner != null )
            {
                draggedAdorner.Dispose();
                draggedAdorner = null;
            }
        }

        /// <summary>
        /// In a vertical panel, the half of the item's height under the pointer decides: with
        /// ActualHeight 20, Y = 12 means after and Y = 8 means before. A horizontal panel uses X
        /// and ActualWidth in the same way.
        /// </summary>
        private static bool InsertAfter( ListViewItem dropTarget, DragEventArgs e )
        {
            Point position = e.GetPosition( dropTarget );
            return GetPanelOrientation( dropTarget ) == Orientation.Vertical ? position.Y > dropTarget.ActualHeight / 2 : position.X > dropTarget.ActualWidth / 2;
        }

        /// <summary>
        /// Only a StackPanel or WrapPanel returned by FindParent supplies an orientation; any other
        /// panel, or none, counts as vertical.
        /// </summary>
        private static Orientation GetPanelOrientation( ListViewItem dropTarget )
        {
            Panel panel = dropTarget.FindParent<Panel>();
            Orientation orientation = Orientation.Vertical;
            if ( panel is StackPanel )
            {
                orientation = ( panel as StackPanel ).Orientation;
            }
            else if ( panel is WrapPanel )
            {
                orientation = ( panel as WrapPanel ).Orientation;
            }
            return orientation;
        }

        /// <summary>
        /// Either axis alone is enough: with a minimum of 4 on each axis, an offset of (5, 0)
        /// starts a drag while (3, 3) does not.
        /// </summary>
        private static bool DraggedFarEnough( Vector dragOffset )
        {
            return Math.Abs( dragOffset.X ) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs( dragOffset.Y ) > SystemParameters.MinimumVerticalDragDistance;
        }

        /// <summary>
        /// Walks up from the pressed element. The first ListViewItem reached allows the drag, a
        /// TextBox reached first blocks it, and reaching the top with neither, as over a scroll
        /// bar, also blocks it.
        /// </summary>
        private static bool IsSourceElementDraggable( Object source )
        {
            for ( DependencyObject current = source as DependencyObject; current != null; current = current.GetParent() )
            {
                if ( current is ListViewItem )
                {
                    return true;
                }
                if ( current is TextBox )
                {
                    return false;
                }
            }
            return false;
        }
    }
}
