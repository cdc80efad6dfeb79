/*
 * Holds one header row of the grouped note list: the grouping property, the group's key and
 * display value, its notes, their count and the row's view states. Each setter raises a change
 * notification only when the new value differs from the stored one. Expanding or collapsing the
 * group also asks the owning list to refresh its items, so that list must be given at
 * construction. Count is stored on its own and is not derived from Notes, so whoever fills the
 * group has to keep the two consistent.
 */
namespace Tekla.Reviewer.ViewModel.Notes
{
    using System;
    using System.Collections.Generic;
    using Tekla.BIM.Toolkit;

    /// <summary>
    /// Header row for a group of notes in the list.
    /// </summary>
    public sealed class NoteGroup : BindingSource, IItemsGroup 
    {
        /// <summary>
        /// The list whose Items view is refreshed when IsExpanded changes; it is set once and kept
        /// for the group's lifetime.
        /// </summary>
        private readonly IItemsListViewModel noteList;
        private IEnumerable<NoteItem> notes;
        private string property;
        private string propertyKey;
        private string propertyValue;
        private int count;
        private bool isExpanded;
        /// <summary>
        /// Nullable so a group can be shown as partly visible when only some of its notes are.
        /// </summary>
        private bool? isVisible;
        private bool isSelected;
        private bool isHighlighted;

        /// <summary>
        /// Throws ArgumentNullException on a null list; without this check the IsExpanded setter
        /// would fail later when it refreshes the list.
        /// </summary>
        public NoteGroup(IItemsListViewModel noteList)
        {
            if (noteList == null)
                throw new ArgumentNullException("noteList");
            this.noteList = noteList;
        }

        public IEnumerable<NoteItem> Notes
        {
            get { return this.notes; }
            set
            {
                // Compares references, not contents, so assigning a new sequence with the same
                // notes still raises Notes.
                if (this.notes != value)
                {
                    this.notes = value;
                    this.RaisePropertyChanged("Notes");
                }
            }
        }

        public string Property
        {
            get
            {
                return this.property;
            }

            set
            {
                if (this.property != value)
                {
                    this.property = value;
                    this.RaisePropertyChanged("Property");
                }
            }
        }

        public string PropertyKey
        {
            get
            {
                return this.propertyKey;
            }

            set
            {
                if (this.propertyKey != value)
                {
                    this.propertyKey = value;
                    this.RaisePropertyChanged("PropertyKey");
                }
            }
        }

        public string PropertyValue
        {
            get
            {
                return this.propertyValue;
            }

            set
            {
                if (this.propertyValue != value)
                {
                    this.propertyValue = value;
                    this.RaisePropertyChanged("PropertyValue");
                }
            }
        }

        /// <summary>
        /// Set independently of Notes; nothing here keeps it equal to the number of notes.
        /// </summary>
        public int Count
        {
            get
            {
                return this.count;
            }

            set
            {
                if (this.count != value)
                {
                    this.count = value;
                    this.RaisePropertyChanged("Count");
                }
            }
        }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;
                    // Listeners see the new IsExpanded value before the list refresh runs.
                    this.RaisePropertyChanged("IsExpanded");
                    // The list view is refreshed so the group's notes are shown or hidden to
                    // match; this happens only when the value actually changes.
                    this.noteList.Items.Refresh();
                }
            }
        }

        public bool? IsVisible
        {
            get
            {
                return this.isVisible;
            }

            set
            {
                // The lifted comparison treats null, true and false as three distinct values, so
                // going from null to false raises IsVisible like any other change.
                if (this.isVisible != value)
                {
                    this.isVisible = value;
                    this.RaisePropertyChanged("IsVisible");
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return this.isHighlighted;
            }

            set
            {
                if (this.isHighlighted != value)
                {
                    this.isHighlighted = value;
                    this.RaisePropertyChanged("IsHighlighted");
                }
            }
        }
    }
}
