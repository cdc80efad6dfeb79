/*
 * Keeps the current user's Profile from the project's profiles, picked by the owner identifier the
 * callback returns when Load runs, and creates one when none matches. Read marks are two parallel
 * arrays, item identifiers and UTC times at the same index; SetRead updates them and raises
 * PrimitiveRead, and IsRead compares the stored time with the item's Timestamp. Setting getters
 * return defaults when no profile is loaded, but the setters, SetRead and IsRead dereference the
 * profile and so need Load to have run. UnloadProject drops the profiles without saving them.
 */
using System;
using System.Linq;
using Tekla.Reviewer.Primitives.Logic.Libraries;

namespace Tekla.Reviewer.Primitives.Logic
{
    /// <summary>
    /// The current user's settings and read marks in the active project, kept in the user's
    /// <see cref="Profile"/>. An item counts as read when it was marked read after its last change.
    /// </summary>
    internal sealed class UserProperties : IUserProperties
    {
        private readonly Func<string> owner;
        private Profiles profiles;
        private Profile profile;

        public UserProperties(Func<string> owner)
        {
            this.owner = owner;
        }

        public event EventHandler<EventArgs<Primitive>> PrimitiveRead;

        public bool IsLoaded
        {
            get { return profile != null; }
        }

        public void Load(Project project, ErrorHandlerCallback<string> errorHandler = null)
        {
            // A new Profiles is read on each Load, so edits made before an unload that were not
            // saved are not carried over.
            profiles = new Profiles(project.DirectoryPath);
            profiles.Load(errorHandler);
            var id = owner();
            profile = profiles.FirstOrDefault(i => i.Owner == id);
            if (profile == null)
            {
                // The new profile is only added in memory; it reaches storage when Save is called.
                profiles.Add(profile = new Profile { Owner = id });
            }
        }

        public void Save(ErrorHandlerCallback<string> errorHandler = null)
        {
            if (profiles != null)
                profiles.Save(errorHandler);
        }

        public void UnloadProject()
        {
            // Nothing is written here; changes since the last Save are discarded.
            profiles = null;
            profile = null;
        }

        public void SetRead(Primitive item)
        {
            // Working on copies and assigning whole arrays back keeps the two arrays the same
            // length. A mark whose index has no matching time counts as missing, and a new
            // identifier and time pair is appended.
            var seen = profile.SeenItems.ToList();
            var times = profile.SeenItemsTime.ToList();
            int index = seen.IndexOf(item.Identifier);
            if (index < 0 || index >= times.Count)
            {
                seen.Add(item.Identifier);
                times.Add(DateTime.UtcNow);
            }
            else
            {
                times[index] = DateTime.UtcNow;
            }
            profile.SeenItems = seen.ToArray();
            profile.SeenItemsTime = times.ToArray();
            PrimitiveRead.Raise(this, new EventArgs<Primitive>(item));
        }

        public bool IsRead(Primitive item)
        {
            int index = Array.IndexOf(profile.SeenItems, item.Identifier);
            // An item is read only when its mark is at least as late as its Timestamp. Example:
            // marked at 10:00, changed at 10:05, so it is unread until SetRead runs again.
            return index >= 0 && index < profile.SeenItemsTime.Length && profile.SeenItemsTime[index] >= item.Timestamp;
        }

        public bool NewConflictsVisible
        {
            get { return profile != null && profile.NewConflictsVisible; }
            set { profile.NewConflictsVisible = value; }
        }

        public bool PendingConflictsVisible
        {
            get { return profile != null && profile.PendingConflictsVisible; }
            set { profile.PendingConflictsVisible = value; }
        }

        public bool AssignedConflictsVisible
        {
            get { return profile != null && profile.AssignedConflictsVisible; }
            set { profile.AssignedConflictsVisible = value; }
        }

        public bool CriticalConflictsVisible
        {
            get { return profile != null && profile.CriticalConflictsVisible; }
            set { profile.CriticalConflictsVisible = value; }
        }

        public bool ResolvedConflictsVisible
        {
            get { return profile != null && profile.ResolvedConflictsVisible; }
            set { profile.ResolvedConflictsVisible = value; }
        }

        public bool IgnoredConflictsVisible
        {
            get { return profile != null && profile.IgnoredConflictsVisible; }
            set { profile.IgnoredConflictsVisible = value; }
        }

        public double SlideShowInterval
        {
            // Without a profile the interval reads as 3 and the animation speed as 1.
            get { return profile == null ? 3 : profile.SlideShowInterval; }
            set { profile.SlideShowInterval = value; }
        }

        public double SlideShowAnimationSpeed
        {
            get { return profile == null ? 1 : profile.SlideShowAnimationSpeed; }
            set { profile.SlideShowAnimationSpeed = value; }
        }

        public bool FullScreenSlideShow
        {
            get { return profile != null && profile.FullScreenSlideShow; }
            set { profile.FullScreenSlideShow = value; }
        }
    }
}
