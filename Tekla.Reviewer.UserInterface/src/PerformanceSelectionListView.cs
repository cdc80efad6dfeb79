/*
 * Extends ListView with its own multi-selection and hover highlighting, kept in two
 * ObservableSet<IViewModelItem> dependency properties instead of the built-in selection. Mouse-up
 * handlers choose single, Ctrl toggle or Shift range selection from the keyboard modifiers, and
 * _activeIndex serves as the range anchor. Mouse move and mouse leave replace or clear the
 * highlighted set. When UpdateDisplayProperties is true, every change to either set pushes
 * IsSelected or IsHighlighted onto all items. The built-in SelectedIndex is reset to -1 after each
 * selection change.
 */
using System.Collections.Generic;
using System.Collections.Specialized;  
using System.Linq;  
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;  
using Tekla.WPF;
using System.Windows.Threading;

namespace Tekla.Reviewer.UserInterface
    { 
    public class PerformanceSelectionListView : ListView    
    {
        /// <summary>
        /// Guard flag: while true, HighlightSingle and OnMouseLeave skip their highlight updates.
        /// </summary>
        private bool _highlightBusy;
        /// <summary>
        /// Index in Items of the last clicked item, used as the anchor for Shift ranges; it is -1
        /// after the item list changes, and also when the clicked data context isn't found in
        /// Items.
        /// </summary>
        private int _activeIndex;

        #region properties
        /// <summary>
        /// Registered under the name HighlightedItemsSet, which differs from this field's name; the
        /// wrapper below reads it on this control.
        /// </summary>
        public static readonly DependencyProperty HighlightedItemsProperty =
            DependencyProperty.RegisterAttached("HighlightedItemsSet", typeof(ObservableSet<IViewModelItem>), typeof(PerformanceSelectionListView), new UIPropertyMetadata());

        public ObservableSet<IViewModelItem> HighlightedItemsSet
        {
            get { return (ObservableSet<IViewModelItem>)GetValue(HighlightedItemsProperty); }
            set{ SetValue(HighlightedItemsProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemsSetProperty =
            DependencyProperty.RegisterAttached("SelectedItemsSet", typeof(ObservableSet<IViewModelItem>), typeof(PerformanceSelectionListView), new UIPropertyMetadata());

        public ObservableSet<IViewModelItem> SelectedItemsSet
        {
            get { return (ObservableSet<IViewModelItem>)GetValue(SelectedItemsSetProperty); }
            set { SetValue(SelectedItemsSetProperty, value); }
        }

        /// <summary>
        /// When true, each change to either set rewrites IsSelected or IsHighlighted on every item;
        /// the default is false.
        /// </summary>
        public static readonly DependencyProperty UpdateDisplayPropertiesProperty =
            DependencyProperty.RegisterAttached("UpdateDisplayProperties", typeof(bool), typeof(PerformanceSelectionListView), new UIPropertyMetadata(false));

        public bool UpdateDisplayProperties
        {
            get { return (bool)GetValue(UpdateDisplayPropertiesProperty); }
            set { SetValue(UpdateDisplayPropertiesProperty, value); }
        }
        #endregion
        #region methods        
        /// <summary>
        /// Creates empty sets when none were bound, then listens to changes on both sets.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if(SelectedItemsSet == null)
            {
                SelectedItemsSet = new ObservableSet<IViewModelItem>();
            }
            if( HighlightedItemsSet == null)
            {
                HighlightedItemsSet = new ObservableSet<IViewModelItem>();
            }
            SelectedItemsSet.CollectionChanged += OnSelectedItemsCollectionChanged;
            HighlightedItemsSet.CollectionChanged += OnHighlightedItemsCollectionChanged;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {            
            // Ctrl+A adds every IViewModelItem in Items to the selected set; IsSelected is not set
            // here directly.
            if(e.Key == Key.A && (Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {                
                SelectedItemsSet.UnionWith(Items.OfType<IViewModelItem>());
            }
            base.OnKeyUp(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Finds the ListViewItem that contains the clicked element; a click outside any item
            // clears the selection.
            ListViewItem item = Tekla.WPF.Extensions.FindParent<ListViewItem>(e.OriginalSource);
            if (item != null)
            {
                bool isCtrl = (Keyboard.Modifiers & ModifierKeys.Control) > 0;
                bool isShift = (Keyboard.Modifiers & ModifierKeys.Shift) > 0;

                IViewModelItem selectedItems = item.DataContext as IViewModelItem;

                // Save current active item index
                int oldActive = _activeIndex;
                // Get new active item index
                _activeIndex = Items.IndexOf(selectedItems);

                // Ctrl+Shift adds the range to the current selection, Shift alone replaces the
                // selection with the range, Ctrl toggles one item, and a plain click selects only
                // that item.
                if (isShift && isCtrl)
                {
                    ShiftSelection(selectedItems, oldActive, true);
                    return;
                }
                if (isShift)
                {
                    ShiftSelection(selectedItems, oldActive, false);
                    return;
                }
                if (isCtrl)
                {                    
                    CtrlSelection(selectedItems);
                    return;
                }
                
                SingleSelection(selectedItems);                
                return;
            }
            else
            {
                // Unlike SingleSelection, this clear leaves each item's IsSelected as it was
                // unless UpdateDisplayProperties rewrites it.
                SelectedItemsSet.Clear();
            }

        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            ListViewItem item = Tekla.WPF.Extensions.FindParent<ListViewItem>(e.OriginalSource);
            if (item != null)
            {
                bool control = (Keyboard.Modifiers & ModifierKeys.Control) > 0;
                bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) > 0;

                IViewModelItem selected = item.DataContext as IViewModelItem;

                // Right-clicking an item that is already selected, or right-clicking with Ctrl or
                // Shift held, leaves the selection and the anchor as they are.
                if (!shift && !control && !SelectedItemsSet.Contains(selected))
                {                    
                    _activeIndex = Items.IndexOf(selected);
                    SingleSelection(selected);
                }
            }
        }

        /// <summary>
        /// Clears IsSelected on every selected item before replacing the set with just this item; a
        /// null item changes nothing.
        /// </summary>
        private void SingleSelection(IViewModelItem item)
        {
            if (item != null)
            {
                foreach (IViewModelItem i in SelectedItemsSet)
                {
                    i.IsSelected = false;
                }
                SelectedItemsSet.Clear();

                item.IsSelected = true;
                SelectedItemsSet.Add(item);
            }
        }

        private void CtrlSelection(IViewModelItem item)
        {
            if (item != null)
            {
                // Toggles by the item's own IsSelected flag, not by its membership in the set.
                if (!item.IsSelected)
                {                    
                    SelectedItemsSet.Add(item);
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;                    
                    SelectedItemsSet.Remove(item);
                }
            }
        }

        private void ShiftSelection(IViewModelItem item, int oldActive, bool addToSelection)
        {
            if (item != null)
            {
                List<IViewModelItem> tempItems = new List<IViewModelItem>();

                // For example, anchor 5 and click 2 give min 2 and max 5; with no anchor
                // (oldActive -1) both equal the clicked index, so only that item is selected.
                int max = oldActive <= _activeIndex ? _activeIndex : oldActive;
                int min = (oldActive == -1) || (oldActive >= _activeIndex) ? _activeIndex : oldActive;

                for (int i = min; i <= max; i++)
                {
                    IViewModelItem selectable = Items[i] as IViewModelItem;
                    if (selectable != null)
                    {
                        selectable.IsSelected = true;
                        tempItems.Add(selectable);
                    }
                }

                // Without Ctrl, items outside the range are deselected and dropped from the set;
                // ToList builds the list before the set is modified.
                if (!addToSelection)
                {
                    foreach (IViewModelItem i in SelectedItemsSet.Except(tempItems).ToList())
                    {
                        i.IsSelected = false;
                    }
                    SelectedItemsSet.IntersectWith(tempItems);
                }
                SelectedItemsSet.AddRange(tempItems);
            }
        }

        /// <summary>
        /// Hovering over an item makes it the only highlighted one; moving over empty space clears
        /// the set without checking _highlightBusy.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {            
            base.OnMouseMove(e);
            ListViewItem item = Tekla.WPF.Extensions.FindParent<ListViewItem>(e.OriginalSource);
            if (item != null)
            {
                IViewModelItem selectable = item.DataContext as IViewModelItem;
                HighlightSingle(selectable);
            }            
            else
            {
                HighlightedItemsSet.Clear();
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // MouseLeave is one time action
            // If previous highlighting is busy, do nothing here.
            if (!_highlightBusy)
            {
                _highlightBusy = true;
                // IsHighlighted is reset on each item directly, so hover state clears even when
                // UpdateDisplayProperties is false.
                foreach (IViewModelItem i in HighlightedItemsSet)
                {
                    i.IsHighlighted = false;
                }
                HighlightedItemsSet.Clear();
                _highlightBusy = false;
            }            
        } 

        private void HighlightSingle(IViewModelItem item)
        {
            if (!_highlightBusy)
            {
                _highlightBusy = true;

                // Hovering the same item again leaves the set untouched, so repeated moves over
                // one item don't clear and re-add it.
                if (!HighlightedItemsSet.Contains(item))
                {
                    // IsHighlighted on the previous item is not reset here; that happens only
                    // through OnHighlightedItemsCollectionChanged when UpdateDisplayProperties is
                    // true.
                    HighlightedItemsSet.Clear();
                    HighlightedItemsSet.Add(item);
                }
                _highlightBusy = false;
                
            }
            
        }

        /// <summary>
        /// Recomputes IsSelected for every item in Items from set membership, so each change to the
        /// set costs one pass over all items.
        /// </summary>
        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (UpdateDisplayProperties)
            {
                foreach (IViewModelItem item in Items.OfType<IViewModelItem>())
                {
                    item.IsSelected = SelectedItemsSet.Contains(item);
                }
            }
        }

        /// <summary>
        /// Same pass as for selection, applied to IsHighlighted.
        /// </summary>
        private void OnHighlightedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (UpdateDisplayProperties)
            {
                foreach (IViewModelItem item in Items.OfType<IViewModelItem>())
                {
                    item.IsHighlighted = HighlightedItemsSet.Contains(item);
                }
            }
            
        }

        /// <summary>
        /// Queues a reset of SelectedIndex to -1 at Background dispatcher priority, so the built-in
        /// selection doesn't persist alongside SelectedItemsSet.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            this.InvokeLater(() => { SelectedIndex = -1; }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Any change to the item list invalidates the Shift anchor, because a stored index may no
        /// longer point at the same item.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            _activeIndex = -1;
        }
        #endregion
    }


}
