using Geom3d = Tekla.Common.Geometry;
using Tekla.Common.Geometry.Primitives;
using Tekla.WPF.Composition;
using Tekla.Reviewer.ViewModel.Issues;
using Tekla.Reviewer.Services;
using Primitives = Tekla.Reviewer.Primitives;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Tekla.WPF;
using System;
using Tekla.GUIPlugIn;
using System.ComponentModel;
using System.Windows.Threading;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    /// <summary>
    /// Keeps issue list selection and highlight in step with the viewport in both directions;
    /// IsSelectionBusy and IsHighlightBusy stop each side from echoing the other's change back.
    /// </summary>
    [SystemComponent]
    public sealed class SynchronizeIssueListWithViewport : IPartImportsSatisfiedNotification
    {
        DispatcherTimer _selectionTimer;
        DispatcherTimer _highlightTimer;
  
        public SynchronizeIssueListWithViewport()
        {
            // Selection changes in the list are batched: each change restarts nothing but starts
            // the timer, so a burst of changes within 100 ms is pushed to the viewport once.
            _selectionTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(100)
            };
            _selectionTimer.Tick += OnSelectionTimerTick;

            _highlightTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromMilliseconds(100)
            };
            _highlightTimer.Tick += OnHighlightTimerTick;
        }

        /// <summary>
        /// Events can only be attached here, since IssueList and ViewportContext are null until
        /// imports are satisfied.
        /// </summary>
        public void OnImportsSatisfied()
        {
            AttachEvents();
            IssueList.PropertyChanged += OnIssueListPropertyChanged;
        }

        private void OnIssueListPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsViewVisible")
            {
                if (IssueList.IsViewVisible)
                {
                    // Detaching first keeps handlers from being added twice when the view is shown
                    // again while still attached.
                    DetachEvents();
                    AttachEvents();
                    // Pulls the current viewport selection into the list, since changes made while
                    // the view was hidden were not heard.
                    OnViewportSelectedItemsChanged();
                }
                else
                {
                    DetachEvents();
                }
            }
        }

        private void AttachEvents()
        {
            IssueList.IssueListSelectedItems.AddCollectionChangedHandler(OnSelectedItemsChanged);
            IssueList.IssueListHighlightedItems.AddCollectionChangedHandler(OnHighlightedItemsChanged);

            ViewportContext.SelectedItems.AddCollectionChangedHandler(OnViewportSelectedItemsChanged);
            ViewportContext.HighlightedItems.AddCollectionChangedHandler(OnViewportHighlightedItemsChanged);
        }

        private void DetachEvents()
        {
            IssueList.IssueListSelectedItems.RemoveCollectionChangedHandler(OnSelectedItemsChanged);
            IssueList.IssueListHighlightedItems.RemoveCollectionChangedHandler(OnHighlightedItemsChanged);

            ViewportContext.SelectedItems.RemoveCollectionChangedHandler(OnViewportSelectedItemsChanged);
            ViewportContext.HighlightedItems.RemoveCollectionChangedHandler(OnViewportHighlightedItemsChanged);
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes the list makes while applying the viewport selection are ignored here, so
            // they are not sent back.
            if (IssueList.IsSelectionBusy == false)
            {
                _selectionTimer.Start();
            }
        }

        private void OnHighlightedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IssueList.IsHighlightBusy == false)
            {
                _highlightTimer.Start();
            }
        }

        private void OnSelectionTimerTick(object sender, EventArgs e)
        {
            // Stops the timer so this runs once per burst; a later change starts it again.
            _selectionTimer.Stop();

            if (IssueList.IsSelectionBusy == false)
            {
                IssueList.IsSelectionBusy = true;

                // The handler is removed while the viewport is updated so list changes caused by
                // that update do not start the timer again.
                IssueList.IssueListSelectedItems.RemoveCollectionChangedHandler(OnSelectedItemsChanged);

                HashSet<IssueWrapper> selectedIssues = new HashSet<IssueWrapper>();
                // A selected group stands for all its issues; the set keeps an issue that is
                // selected both alone and through its group only once.
                selectedIssues.UnionWith(IssueList.IssueListSelectedItems.OfType<IssueGroup>().SelectMany(group => group.Issues));
                selectedIssues.UnionWith(IssueList.IssueListSelectedItems.OfType<IssueWrapper>());

                IEnumerable<ISelectableEntity> selectableEntities = (
                    from issue in selectedIssues
                    from entity in issue.WrappedIssue.Issue.Entities
                    select entity).Distinct().Select(entity => SelectableItemIndex.GetSelectableEntity(entity));

                // Entities shared by several issues are looked up once; the viewport selection is
                // reduced and widened to exactly these entities.
                ViewportContext.SelectedItems.IntersectUnionWith(selectableEntities);

                // IssueMarkups is expected to hold a markup for every selected issue.
                HashSet<ISelectableItem> selectedMarkups = new HashSet<ISelectableItem>(
                    from d in selectedIssues
                    select IssueMarkups[d.WrappedIssue.Issue]);

                // Markups are added after the intersect so they are not removed by it.
                ViewportContext.SelectedItems.UnionWith(selectedMarkups);

                IssueList.IssueListSelectedItems.AddCollectionChangedHandler(OnSelectedItemsChanged);

                IssueList.IsSelectionBusy = false;
            }
        }

        private void OnHighlightTimerTick(object sender, EventArgs e)
        {
            _highlightTimer.Stop();

            if (IssueList.IsHighlightBusy == false)
            {
                IssueList.IsHighlightBusy = true;

                IssueList.IssueListHighlightedItems.RemoveCollectionChangedHandler(OnHighlightedItemsChanged);

                HashSet<IssueWrapper> highlightedIssues = new HashSet<IssueWrapper>();
                highlightedIssues.UnionWith(IssueList.IssueListHighlightedItems.OfType<IssueGroup>().SelectMany(group => group.Issues));
                highlightedIssues.UnionWith(IssueList.IssueListHighlightedItems.OfType<IssueWrapper>());

                HashSet<ISelectableItem> highlightedMarkups = new HashSet<ISelectableItem>(
                    from d in highlightedIssues
                    select IssueMarkups[d.WrappedIssue.Issue]);

                // Only markups are highlighted, not model entities, and existing viewport
                // highlights are kept.
                ViewportContext.HighlightedItems.UnionWith(highlightedMarkups);

                IssueList.IssueListHighlightedItems.AddCollectionChangedHandler(OnHighlightedItemsChanged);

                IssueList.IsHighlightBusy = false;
            }
        }

        /// <summary>
        /// Defaults let this be called directly to resync the list after the view is shown.
        /// </summary>
        private void OnViewportSelectedItemsChanged(object sender = null, NotifyCollectionChangedEventArgs e = null)
        {
            if (IssueList.IsSelectionBusy == false)
            {
                IssueList.IsSelectionBusy = true;
                // Only markups whose data carries issue info map back to issues; other selected
                // objects are ignored.
                IEnumerable<Primitives.Issue> selectedItems = ViewportContext.SelectedItems.OfType<ISelectableMarkup>().Select(p => p.DataObject).OfType<IIssueInfo>().Select(r => r.Issue);
                // An empty viewport selection clears the list selection instead of calling
                // SelectIssues with nothing.
                if (selectedItems.Count() > 0)
                {
                    IssueList.SelectIssues(selectedItems);
                }
                else
                {
                    IssueList.IssueListSelectedItems.Clear();
                }

                IssueList.IsSelectionBusy = false;
            }
        }

        private void OnViewportHighlightedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IssueList.IsHighlightBusy == false)
            {
                IssueList.IsHighlightBusy = true;

                IEnumerable<Primitives.Issue> highlightedItems = ViewportContext.HighlightedItems.OfType<ISelectableMarkup>().Select(p => p.DataObject).OfType<IIssueInfo>().Select(r => r.Issue).Distinct();
                if (highlightedItems.Count() > 0)
                {
                    IssueList.HighlightIssues(highlightedItems);
                }
                else
                {
                    // Issue wrappers keep their own highlight flag, so it is reset before the
                    // collection is cleared; groups in the collection are only removed.
                    foreach (object item in IssueList.IssueListHighlightedItems)
                    {
                        IssueWrapper issue = item as IssueWrapper;
                        if (issue != null)
                        {
                            issue.IsHighlighted = false;
                        }
                    }

                    IssueList.IssueListHighlightedItems.Clear();
                }

                IssueList.IsHighlightBusy = false;
            }
        }

        [Import(typeof(IViewportContext))]
        public IViewportContext ViewportContext { get; set; }

        [Import(typeof(IssueList))]
        public IssueList IssueList { get; set; }

        [Import(typeof(ISelectableItemIndex))]
        public ISelectableItemIndex SelectableItemIndex { get; set; }

        [Import(typeof(IIssueMarkups))]
        public IIssueMarkups IssueMarkups { get; set; }
    }
}
