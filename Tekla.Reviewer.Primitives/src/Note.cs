/*
 * Note is a comment primitive that adds a topic, a type label and a private flag. Each setter
 * compares the new value with the stored one and calls the inherited Raise only on a real change,
 * so setting the same value again notifies nobody. The two string properties refuse null, so after
 * construction Topic and Type are never null.
 */
namespace Tekla.Reviewer.Primitives
{
    using System;

    /// <summary>
    /// Primitive for notes.
    /// </summary>
    public sealed class Note : Comment
    {
        /// <summary>
        /// Name of this library in Reviewers data structure.
        /// </summary>
        public static readonly string LibraryName = "notes";

        public static readonly string CommentType = "Comment";

        /// <summary>
        /// Static readonly fields are initialised in declaration order, so CommentType must stay
        /// above this line; moved below it, DefaultType would be copied while CommentType is still
        /// null.
        /// </summary>
        public static readonly string DefaultType = CommentType;

        private bool isPrivate;

        private string topic = string.Empty;
        /// <summary>
        /// A new note starts with its type already set to "Comment", so a caller that never sets
        /// Type still gets a non-null label.
        /// </summary>
        private string type = DefaultType;

        /// <summary>
        /// Initializes a new instance of the <see cref="Note"/> class.
        /// </summary>
        public Note()
            : base(CreateIdentifier(LibraryName))
        {
        }

        /// <summary>
        /// Gets or sets the topic of the note.
        /// </summary>
        /// <value>The topic.</value>
        public string Topic
        {
            get
            {
                return this.topic;
            }

            set
            {
                // Null is rejected rather than stored, which keeps the empty-string starting value
                // and all later values usable without null checks.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // string.Equals here is ordinal and case-sensitive: changing "roof" to "Roof"
                // counts as a change and raises the notification.
                if (!string.Equals(this.topic, value))
                {
                    this.topic = value;
                    this.Raise(_ => this.Topic);
                }
            }
        }

        public string Type
        {
            get
            {
                return this.type;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                if (!string.Equals(this.type, value))
                {
                    this.type = value;
                    this.Raise(_ => this.Type);
                }
            }
        }

        public bool IsPrivate
        {
            get
            {
                return this.isPrivate;
            }
            set
            {
                // Only a real flip of the flag raises; assigning the current value does nothing.
                if (value != this.isPrivate)
                {
                    this.isPrivate = value;
                    this.Raise(_ => this.IsPrivate);
                }
            }
        }
    }
}
