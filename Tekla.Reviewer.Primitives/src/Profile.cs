/*
 * Stores per-user display preferences: which conflict categories are visible, slideshow timing and
 * mode, and the items seen with their times. Both constructors apply the same defaults. Only the
 * two seen-item arrays call Raise when replaced; the other properties change without notification.
 */
using System;

namespace Tekla.Reviewer.Primitives
{
    public class Profile : Primitive
    {
        /// <summary>
        /// Declared const, unlike the static readonly names of the other libraries, so its value is
        /// compiled into callers.
        /// </summary>
        public const string LibraryName = "properties";

        /// <summary>
        /// Starts empty rather than null so callers can enumerate it on a new profile.
        /// </summary>
        private string[] seenItems = { };

        private DateTime[] seenItemsTime = { };

        public Profile()
            : base(CreateIdentifier(LibraryName))
        {
            NewConflictsVisible = false;
            PendingConflictsVisible = false;
            AssignedConflictsVisible = false;
            CriticalConflictsVisible = false;
            ResolvedConflictsVisible = false;
            IgnoredConflictsVisible = false;
            // Defaults are an interval of 3 and an animation speed of 1, in units the consuming
            // code defines; all conflict categories start hidden.
            SlideShowInterval = 3;
            SlideShowAnimationSpeed = 1;
            FullScreenSlideShow = false;
        }

        /// <summary>
        /// Repeats the defaults of the parameterless constructor; a change to one set must be
        /// copied to the other.
        /// </summary>
        public Profile(string identifier)
            : base(identifier)
        {
            NewConflictsVisible = false;
            PendingConflictsVisible = false;
            AssignedConflictsVisible = false;
            CriticalConflictsVisible = false;
            ResolvedConflictsVisible = false;
            IgnoredConflictsVisible = false;
            SlideShowInterval = 3;
            SlideShowAnimationSpeed = 1;
            FullScreenSlideShow = false;
        }

        public bool NewConflictsVisible { get; set; }
        public bool PendingConflictsVisible { get; set; }
        public bool AssignedConflictsVisible { get; set; }
        public bool CriticalConflictsVisible { get; set; }
        public bool ResolvedConflictsVisible { get; set; }
        public bool IgnoredConflictsVisible { get; set; }

        public double SlideShowInterval { get; set; }
        public double SlideShowAnimationSpeed { get; set; }
        public bool FullScreenSlideShow { get; set; }

        public string[] SeenItems
        {
            get
            {
                return seenItems;
            }
            set
            {
                // Reference comparison: a fresh array with the same items still calls Raise, while
                // in-place edits do not.
                if (seenItems != value)
                {
                    seenItems = value;
                    Raise(_ => SeenItems);
                }
            }
        }

        public DateTime[] SeenItemsTime
        {
            get
            {
                return seenItemsTime;
            }
            set
            {
                if (seenItemsTime != value)
                {
                    seenItemsTime = value;
                    Raise(_ => SeenItemsTime);
                }
            }
        }
    }
}
