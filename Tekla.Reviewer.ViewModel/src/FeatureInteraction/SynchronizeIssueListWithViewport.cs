/*
 * Keeps the issue list and the 3D workspace in step, both for selection and for highlight, in both
 * directions. A change in the list's selected or highlighted items starts a 100 ms timer, and its
 * tick gathers the chosen issues, with groups expanded, and pushes their model parts and markers,
 * or only their markers, to the workspace. Workspace Changed events go the other way, mapping the
 * workspace's selected or highlighted markers back to issues in the list. The IssueList
 * IsSelectionBusy and IsHighlightBusy flags are shared by both directions, so an update made by
 * one side is not echoed back. Events are attached once imports are satisfied and are detached
 * while the issue list view is hidden.
 */
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.WPF.Composition;
using Tekla.Reviewer.ViewModel.Issues;
using Primitives = Tekla.Reviewer.Primitives;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Tekla.WPF;
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    [SystemComponent]
    public sealed class SynchronizeIssueListWithViewport : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Further list changes that arrive while a timer is already running add no extra tick, so
        /// a burst of changes is synced once.
        /// </summary>
        DispatcherTimer _selectionTimer;
        DispatcherTimer _highlightTimer;
  
        public SynchronizeIssueListWithViewport()
        {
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
        /// Events can only be attached here, since IssueList and Workspace are null until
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
                    // Detaching first keeps handlers from being registered twice, since
                    // OnImportsSatisfied has already attached them once.
                    DetachEvents();
                    AttachEvents();
                    // Pulls the workspace's current selection into the list, because workspace
                    // changes made while the view was hidden were not tracked.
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

            // Both handlers listen to the same Changed event, and each one checks only its own
            // busy flag.
            Workspace.Changed += OnViewportSelectedItemsChanged;
            Workspace.Changed += OnViewportHighlightedItemsChanged;
        }

        private void DetachEvents()
        {
            IssueList.IssueListSelectedItems.RemoveCollectionChangedHandler(OnSelectedItemsChanged);
            IssueList.IssueListHighlightedItems.RemoveCollectionChangedHandler(OnHighlightedItemsChanged);

            Workspace.Changed -= OnViewportSelectedItemsChanged;
            Workspace.Changed -= OnViewportHighlightedItemsChanged;
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Skipped while a viewport handler is writing the list, so a list change caused by the
            // workspace does not schedule a push back to it.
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
            // Stopping first makes each burst of changes produce a single tick.
            _selectionTimer.Stop();

            if (IssueList.IsSelectionBusy == false)
            {
                IssueList.IsSelectionBusy = true;

                // Together with the busy flag, unhooking keeps this update from scheduling another
                // tick of its own.
                IssueList.IssueListSelectedItems.RemoveCollectionChangedHandler(OnSelectedItemsChanged);

                HashSet<IssueWrapper> selectedIssues = new HashSet<IssueWrapper>();
                // Groups add all of their issues, and the set drops duplicates, so group {A, B}
                // plus a directly selected A yields {A, B}.
                selectedIssues.UnionWith(IssueList.IssueListSelectedItems.OfType<IssueGroup>().SelectMany(group => group.Issues));
                selectedIssues.UnionWith(IssueList.IssueListSelectedItems.OfType<IssueWrapper>());

                // Distinct takes an entity shared by several issues only once, and one entity may
                // map to several parts, each of which adds its ReferenceObject.
                var selectableEntities = (
                    from issue in selectedIssues
                    from entity in issue.WrappedIssue.Entities
                    select entity).Distinct().SelectMany(entity => ModelParts.GetParts(entity)).Select(part => part.ReferenceObject).ToList();

                Workspace.Objects.ReplaceSelected(selectableEntities);

                // An issue without a marker adds none.
                var selectedMarkups = new HashSet<IMarkup>(
                    from d in selectedIssues
                    let markup = IssueIndicators[d.WrappedIssue]
                    where markup != null
                    select markup);

                Workspace.Markups.ReplaceSelected(selectedMarkups);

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

                // Built the same way as the selection set, but only markers are sent, because
                // model parts are not highlighted.
                HashSet<IssueWrapper> highlightedIssues = new HashSet<IssueWrapper>();
                highlightedIssues.UnionWith(IssueList.IssueListHighlightedItems.OfType<IssueGroup>().SelectMany(group => group.Issues));
                highlightedIssues.UnionWith(IssueList.IssueListHighlightedItems.OfType<IssueWrapper>());

                var highlightedMarkups = new HashSet<IMarkup>(
                    from d in highlightedIssues
                    let markup = IssueIndicators[d.WrappedIssue]
                    where markup != null
                    select markup);

                Workspace.Markups.Highlight(highlightedMarkups);

                IssueList.IssueListHighlightedItems.AddCollectionChangedHandler(OnHighlightedItemsChanged);

                IssueList.IsHighlightBusy = false;
            }
        }

        /// <summary>
        /// The default arguments let OnIssueListPropertyChanged call this with no arguments while
        /// it still fits the Changed event.
        /// </summary>
        private void OnViewportSelectedItemsChanged(object sender = null, EventArgs e = null)
        {
            if (IssueList.IsSelectionBusy == false)
            {
                IssueList.IsSelectionBusy = true;
                IEnumerable<Primitives.Issue> selectedItems = IssueIndicators.GetPrimitives(Workspace.Markups.Selected);
                // With no selected markers, the list selection is cleared, so clearing the
                // workspace selection also clears the list.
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

        private void OnViewportHighlightedItemsChanged(object sender, EventArgs e)
        {
            if (IssueList.IsHighlightBusy == false)
            {
                IssueList.IsHighlightBusy = true;

                IEnumerable<Primitives.Issue> highlightedItems = IssueIndicators.GetPrimitives(Workspace.Markups.Highlighted);
                if (highlightedItems.Count() > 0)
                {
                    IssueList.HighlightIssues(highlightedItems);
                }
                else
                {
                    // Clearing the collection alone would leave each directly highlighted
                    // IssueWrapper with IsHighlighted set, so the flag is reset first, while
                    // groups fail the cast and are skipped.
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

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { get; set; }

        [Import(typeof(IssueList))]
        public IssueList IssueList { get; set; }

        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { get; set; }

        [Import(typeof(IIssueIndicators))]
        public IIssueIndicators IssueIndicators { get; set; }
    }
}
