/*
 * Wraps one Note as a bindable list item for the notes view. Its properties read through to the
 * note and the project data, and it exposes the note's comments and linked reference objects. It
 * also holds view state such as selection, expansion and visibility, along with age-group and
 * status keys used for grouping. Change events from the note and from the user's read tracking are
 * turned into property notifications. The list is refreshed whenever the note changes, and
 * DetachEventHandlers should be called when the item is discarded so the subscriptions made in the
 * constructor are removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

using Tekla.BIM.Toolkit;
using Tekla.Collections;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Analysis;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.WPF.Converters;
using Tekla.WPF.Data;

namespace Tekla.Reviewer.ViewModel.Notes
{
	public sealed class NoteItem : BindingSource, IEnumerable<ReferenceObject>, IViewItemStates, INoteListItem
	{
        private readonly DateTimeToAgeConverter ageConverter = new DateTimeToAgeConverter();

		private bool isHighlighted;
		private bool isSelected;
		private bool isVisible;
		private bool isExpanded;

		public Note Note { get; private set; }

		Note INoteListItem.Note { get { return Note; } }

		private readonly IItemsListViewModel noteList;
		private readonly IProjectData projectData;
		private readonly Tekla.Principal.ITeklaPrincipal principal;

		/// <summary>
		/// Created age group is computed on first read and kept for the item's lifetime, while the
		/// modified group is replaced by every Refresh.
		/// </summary>
		private readonly Lazy<string> createdAgeGroup;
		private Lazy<string> modifiedAgeGroup;

		/// <summary>
		/// Keeps one CommentItem per Comment so repeated enumeration of AssociatedCommentItems
		/// hands out the same wrappers; nothing here removes entries.
		/// </summary>
		private readonly IDictionary<Comment, CommentItem> commentItems = new Dictionary<Comment, CommentItem>();
		private readonly EventHandler<EventArgs<Primitive>> primitiveReadHandler;

		public NoteItem(Note note, IItemsListViewModel noteList, IProjectData projectData, Tekla.Principal.ITeklaPrincipal principal)
        {
            if (note == null)
            {
                throw new ArgumentNullException("note");
            }

            if (noteList == null)
            {
                throw new ArgumentNullException("noteList");
            }

			this.noteList = noteList;
			this.projectData = projectData;
			this.principal = principal;
			Note = note;

            // The note and the read-tracking source hold references to this item through these
            // handlers until DetachEventHandlers removes them.
            Note.PropertyChanged += OnNotePropertyChanged;
			// Raises IsRead when the note or any of its comments is marked read. DetachEventHandlers
			// removes this handler as well.
			primitiveReadHandler = (s, e) =>
														{
															var primitive = e.Value;
															if (ReferenceEquals(primitive, Note))
															{
																RaisePropertyChanged("IsRead");
															}
															if (AssociatedComments.Contains(primitive))
															{
																RaisePropertyChanged("IsRead");
															}
														};
			this.projectData.UserProperties.PrimitiveRead += primitiveReadHandler;

			createdAgeGroup = new Lazy<string>(() => GetAge(Note.Created.Date));

			// Runs last because it reads Note and projectData, which are assigned above.
			Refresh();
		}

		// Implemented just to satisfy compiler
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<ReferenceObject> GetEnumerator()
		{
			// Enumerating the item yields the note's linked reference objects, fetched afresh each
			// time.
			return AssociatedModelObjects.GetEnumerator();
		}

		private IEnumerable<CommentItem> GetCommentItems()
		{
			foreach (var comment in AssociatedComments)
			{
				yield return commentItems.GetOrAdd(comment, (i) => new CommentItem(i, this, projectData));
			}
		}

		private IEnumerable<ReferenceObject> GetModelObjects()
		{
			ReferenceObject modelObject;
			foreach (var linkedReference in projectData.GetLinkedReferenceObjects(Note))
			{
                modelObject = linkedReference;
				yield return modelObject;
			}
		}

		/// <summary>
		/// Each word must appear, ignoring case under the invariant culture, in at least one of
		/// Text, Type or Tags, and different words may match different fields. For example, "steel"
		/// and "beam" match when Text contains "Steel" and Tags contain "beam". An empty array
		/// matches every note.
		/// </summary>
		public bool MatchAll(params string[] words)
		{
			return words.All(word => (Note.Text.IndexOf(word, StringComparison.InvariantCultureIgnoreCase) >= 0)
                                     || (Note.Type.IndexOf(word, StringComparison.InvariantCultureIgnoreCase) >= 0)
                                     || (Note.Tags.IndexOf(word, StringComparison.InvariantCultureIgnoreCase) >= 0));
		}

		public void DetachEventHandlers()
		{
			if (Note != null)
			{
				Note.PropertyChanged -= OnNotePropertyChanged;
			}
			projectData.UserProperties.PrimitiveRead -= primitiveReadHandler;
		}

		private void OnNotePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            // Refreshes the whole list first, then raises the changed property and, whatever
            // changed, IsRead as well.
            noteList.Refresh();
			RaisePropertyChanged(e.PropertyName);
			RaisePropertyChanged("IsRead");
		}
		/// <summary>
		/// Returns a group key that GetAgeGroupName turns into text: "0" for today, "1" for
		/// yesterday, "2" for an earlier day since this week's Monday, and "3" otherwise. The
		/// yesterday check comes first, so on a Tuesday, Monday gives "1". On a Wednesday, Monday
		/// gives "2" and the previous Sunday gives "3".
		/// </summary>
		private string GetAge(DateTime date)
		{
			var today = DateTime.Today;
			var yesterday = DateTime.Today.AddDays(-1);
			var noteCreationDate = date;

			// Steps back one day at a time, at most six, and stays on today when today is Monday.
			var mostRecentMonday = DateTime.Today;
			// ReSharper disable StatementIsNotTerminated
			while (mostRecentMonday.DayOfWeek != DayOfWeek.Monday)
				mostRecentMonday = mostRecentMonday.AddDays(-1);
			// ReSharper restore StatementIsNotTerminated

			if (today == noteCreationDate)
			{
				return "0";
			}

			if (noteCreationDate == yesterday)
			{
				return "1";
			}

            if (noteCreationDate >= mostRecentMonday) 
            {
                return "2";
            }
            else
            {
                return "3";
            }
		}

		public void Refresh()
		{
			// IsCommented is derived from CommentsCount, so assigning it here only raises its
			// change notification.
			CommentsCount = AssociatedCommentItems.Count();
			IsCommented = CommentsCount > 0;

			// A fresh Lazy makes ModifiedAgeGroup recompute from the current timestamp on its next
			// read.
			modifiedAgeGroup = new Lazy<string>(() => GetAge(Note.Timestamp.Date));
		}

		#region BindableProperties

		public string Author
		{
			get {
				return projectData.GetOwner(Note).DisplayName;
			}
		}

		public string Created
		{
			// Shown as an age text by the converter under the current culture rather than as a raw
			// date.
			get { return ageConverter.Convert(Note.Created, null, CultureInfo.CurrentCulture); }
		}

		public string Timestamp
		{
			get { return ageConverter.Convert(Note.Timestamp, null, CultureInfo.CurrentCulture); }
		}

		public string Identifier
		{
			get { return Note.Identifier; }
		}

		public string Text
		{
			get { return Note.Text; }
		}

		public string Type
		{
			get { return Note.Type; }
			set
			{
				// The note is only written when the value actually differs.
				if(!Note.Type.Equals(value))
				{
					Note.Type = value;
				}
			}
		}

		public string Tags
		{
			get { return Note.Tags; }
			set
			{
				if(!Note.Tags.Equals(value))
				{
					Note.Tags = value;
				}
			}
		}

		public bool IsPrivate
		{
			get { return Note.IsPrivate; }
		}

		public bool IsCommented
		{
			get { return CommentsCount > 0; }
			// The assigned value is ignored; the getter always derives from CommentsCount.
			set
			{
				RaisePropertyChanged("IsCommented");
			}
		}

		public bool IsExpanded
		{
			get { return isExpanded; }
			set
			{
				if (isExpanded != value)
				{
					isExpanded = value;
					RaisePropertyChanged("IsExpanded");
					// Expanding or collapsing also refreshes the list's Items view.
					noteList.Items.Refresh();
				}
			}
		}

		public bool IsHighlighted
		{
			get { return isHighlighted; }
			set
			{
				if(isHighlighted != value)
				{
					isHighlighted = value;
					RaisePropertyChanged("IsHighlighted");
				}
			}
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				if(isSelected != value)
				{
					isSelected = value;
					RaisePropertyChanged("IsSelected");
				}
			}
		}

		public bool IsVisible
		{
			get { return isVisible; }
			set
			{
				if(isVisible != value)
				{
					isVisible = value;
					RaisePropertyChanged("IsVisible");
				}
			}
		}

		public bool IsRead
		{
			// Read means the note itself is read and every comment not owned by the current user
			// is read; the user's own comments never make a note unread. A note with no comments
			// from others depends only on its own flag.
			get { return projectData.UserProperties.IsRead(Note) && AssociatedComments.Where(c => c.Owner != principal.Identity.Identifier).All(comment => projectData.UserProperties.IsRead(comment)); }
		}

		/// <summary>
		/// Plain storage for sorting; nothing in this class reads these two.
		/// </summary>
		public object SortProperty
		{
			get; set;
		}

		public object SortPropertyValue
		{
			get; set;
		}

		public string CreatedAgeGroup
		{
			get { return createdAgeGroup.Value; }
		}

		public string ModifiedAgeGroup
		{
			get { return modifiedAgeGroup.Value; }
		}

		#endregion
		/// <summary>
		/// Maps GetAge keys to localized strings from the running WPF application's resources, and
		/// any other key to an empty string.
		/// </summary>
		public static string GetAgeGroupName(string ageGroup)
		{
			switch (ageGroup)
			{
				case "0":
					return Application.Current.FindStringResource("Common.AgeGroupToday");
				case "1":
					return Application.Current.FindStringResource("NoteItem.AgeGroupYesterday");
				case "2":
					return Application.Current.FindStringResource("NoteItem.AgeGroupThisWeek");
				case "3":
					return Application.Current.FindStringResource("NoteItem.AgeGroupLastWeekOrEarlier");
				default:
					return string.Empty;
			}
		}

		public static string GetReadStatusName(string isRead)
		{
            // Only "1" counts as read; any other string, null included, gives the unread text.
            return isRead == "1" 
                ? Application.Current.FindStringResource("NoteList.ReadStatus") 
                : Application.Current.FindStringResource("NoteList.UnreadStatus");
		}

		public static string GetPrivacyStatusName(string isPrivate)
		{
			return isPrivate == "1" ? 
				Application.Current.FindStringResource("NoteList.PrivateStatus") 
				: Application.Current.FindStringResource("NoteList.PublicStatus");
		}

		/// <summary>
		/// Each access enumerates the comments again, reusing the cached wrappers.
		/// </summary>
		public IEnumerable<CommentItem> AssociatedCommentItems
		{
			get { return GetCommentItems(); }
		}

		public IEnumerable<Comment> AssociatedComments
		{
			get { return projectData.GetChildComments(Note); }
		}

		/// <summary>
		/// Updated only by Refresh, so it can lag behind AssociatedComments until Refresh is called
		/// again.
		/// </summary>
		public int CommentsCount { get; private set; }

		public IEnumerable<ReferenceObject> AssociatedModelObjects
		{
			get { return GetModelObjects(); }
		}
    }
}
