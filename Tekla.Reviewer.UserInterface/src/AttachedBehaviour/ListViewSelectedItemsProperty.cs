/*
 * Keeps a ListViewMultiSelect's selected items and a bound IObservableSet<object> in step in both
 * directions. Setting the attached property first copies the list view's current selection into
 * the set. It then adds handlers so that set changes rebuild the selection and selection changes
 * rewrite the set. A single static _busy flag, shared by every list view that uses this property,
 * stops each update from echoing back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Tekla.WPF;
using Tekla.WPF.Controls;


namespace Tekla.Reviewer.UserInterface.AttachedBehaviour
{
    public class ListViewSelectedItemsProperty
    {
        public static readonly DependencyProperty SelectedItemsSynchronizedProperty =
                                        DependencyProperty.RegisterAttached("SelectedItemsSynchronized",
                                                                            typeof(IObservableSet<object>),
                                                                            typeof(ListViewSelectedItemsProperty),
                                                                            new FrameworkPropertyMetadata(null, OnSelectedItemsSynchronizedChanged));

        public static IObservableSet<object> GetSelectedItemsSynchronized(DependencyObject dependencyObject)
        {
            return (IObservableSet<object>) dependencyObject.GetValue(SelectedItemsSynchronizedProperty);
        }

        public static void SetSelectedItemsSynchronized(DependencyObject dependencyObject, IObservableSet<object> value)
        {
            dependencyObject.SetValue(SelectedItemsSynchronizedProperty, value);
        }

        /// <summary>
        /// Set while either direction is being applied. The change it makes raises the opposite
        /// event, and that handler then returns at once.
        /// </summary>
        private static bool _busy = false;

        private static void OnSelectedItemsSynchronizedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var listView = (ListViewMultiSelect)dependencyObject;
            if(listView == null)
            {
                throw new ArgumentException("dependencyObject is expected to be of type ListViewMultiSelect");
            }

            // Runs before the handlers are added, so on attach the list view's selection wins: an
            // empty selection empties the bound set.
            ListViewSelectionChanged(listView);
            IObservableSet<object> boundObservableSet = GetSelectedItemsSynchronized(listView);
            if (boundObservableSet != null)
            {
                boundObservableSet.CollectionChanged += (sender, eventArgs) => BoundCollectionChanged(listView);
            }
            listView.SelectionChanged += (sender, eventArgs) => ListViewSelectionChanged(listView);

            // A mouse press whose source has no ListViewItem found by FindParent clears the
            // selection. That clear in turn updates the set through the SelectionChanged handler.
            listView.MouseDown += (sender, eventArgs) =>
                                  {
                                      var item = eventArgs.OriginalSource.FindParent<ListViewItem>();
                                      if (item == null)
                                      {
                                          listView.SelectedItems.Clear();
                                      }
                                  };
        }

        private static void BoundCollectionChanged(ListViewMultiSelect listView)
        {
            if(!_busy)
            {
                _busy = true;

                IObservableSet<object> boundObservableSet = GetSelectedItemsSynchronized(listView);

                // Clearing and reselecting raise SelectionChanged. Without _busy, those events
                // would write the half-rebuilt selection back into the set being read.
                listView.SelectedItems.Clear();
                if (boundObservableSet != null)
                {
                    listView.SelectMultipleItems(boundObservableSet);
                }

                _busy = false;
            }
        }

        private static void ListViewSelectionChanged(ListViewMultiSelect listView)
        {
            if(!_busy)
            {
                _busy = true;

                IObservableSet<object> boundObservableSet = GetSelectedItemsSynchronized(listView);

                if (listView.SelectedItems != null && boundObservableSet != null)
                {
                    var selItems = new System.Collections.Generic.List<object>();
                    foreach (var item in listView.SelectedItems)
                    {
                        selItems.Add(item);
                    }

                    // Intersecting and then uniting makes the set equal the selection without
                    // removing items that stay selected. For example, set {A,B} and selection
                    // {B,C} give {B} and then {B,C}, so only A is removed and only C is added.
                    boundObservableSet.IntersectWith(selItems);
                    boundObservableSet.UnionWith(selItems);
                }

                _busy = false;
            }
        }
    }
}
