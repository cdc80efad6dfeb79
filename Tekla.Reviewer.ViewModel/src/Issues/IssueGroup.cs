/*
 * Holds the state of one header row in a grouped issue list: its issue wrappers, the texts it
 * shows, and its expand, visibility, selection and highlight flags. Each flag raises a property
 * change when set. Expanding or collapsing refreshes the owning list's Items, so the rows under
 * the header appear or disappear. Enumerating the group yields the wrapped issues rather than the
 * wrappers.
 */
namespace Tekla.Reviewer.ViewModel.Issues
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Tekla.BIM.Toolkit;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// Header row for the issues of one rule in the issue list.
    /// </summary>
    public sealed class IssueGroup : BindingSource, IItemsGroup, IEnumerable<Issue>
    {
        private readonly IItemsListViewModel issueList;
        /// <summary>
        /// Starts empty so that Count and enumeration work before Issues is first set.
        /// </summary>
        private IEnumerable<IssueWrapper> issues = new IssueWrapper[0];
        private string property;
        private string propertyKey;
        private string propertyValue;
        private int count;
        /// <summary>
        /// Starts true; the owning list replaces it with true, false or null on each refresh.
        /// </summary>
        private bool? isVisible = true;
        private bool isExpanded;
        private bool isSelected;
        private bool isHighlighted;

        public IssueGroup(IItemsListViewModel issueList)
        {
            if (issueList == null)
                throw new ArgumentNullException("issueList");
            this.issueList = issueList;
        }

        public IEnumerable<IssueWrapper> Issues
        {
            get { return this.issues; }
            set
            {
                this.issues = value;
                // Count is computed here from the given sequence and written to the field
                // directly. This bypasses the Count setter's equality check, so Count is raised on
                // every assignment.
                this.count = value.Count();
                this.RaisePropertyChanged("Issues", "Count");
            }
        }

        public string Property
        {
            get { return this.property; }
            set { this.property = value; this.RaisePropertyChanged("Property"); }
        }

        public string PropertyKey
        {
            get { return this.propertyKey; }
            set { this.propertyKey = value; this.RaisePropertyChanged("PropertyKey"); }
        }

        public string PropertyValue
        {
            get { return this.propertyValue; }
            set { this.propertyValue = value; this.RaisePropertyChanged("PropertyValue"); }
        }

        public int Count
        {
            get { return this.count; }
            set { if (this.count != value) { this.count = value; this.RaisePropertyChanged("Count"); } }
        }

        public bool IsExpanded
        {
            get { return this.isExpanded; }
            set
            {
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;
                    this.RaisePropertyChanged("IsExpanded");
                    // Rebuilds the list's displayed rows so that this group's issue rows are added
                    // under the header or dropped.
                    this.issueList.Items.Refresh();
                }
            }
        }

        /// <summary>
        /// Null when only some of the group's issues are visible.
        /// </summary>
        public bool? IsVisible
        {
            get { return this.isVisible; }
            set { if (this.isVisible != value) { this.isVisible = value; this.RaisePropertyChanged("IsVisible"); } }
        }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set { if (this.isSelected != value) { this.isSelected = value; this.RaisePropertyChanged("IsSelected"); } }
        }

        public bool IsHighlighted
        {
            get { return this.isHighlighted; }
            set { if (this.isHighlighted != value) { this.isHighlighted = value; this.RaisePropertyChanged("IsHighlighted"); } }
        }

        public IEnumerator<Issue> GetEnumerator()
        {
            // Unwraps each wrapper lazily, following whatever Issues holds at enumeration time.
            return this.issues.Select(i => i.WrappedIssue).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
