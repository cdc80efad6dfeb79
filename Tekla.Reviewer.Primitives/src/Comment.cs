using System;

namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// A comment; a note is a comment with a topic. Comments hang on notes through links.
    /// </summary>
    public class Comment : Primitive
    {
        public static readonly string LibraryName = "comments";

        private string text = string.Empty;
        private DateTime created = DateTime.UtcNow;
        private string parentId;

        public Comment()
            : this(CreateIdentifier(LibraryName))
        {
        }

        protected Comment(string identifier)
            : base(identifier)
        {
        }

        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    Raise(_ => Text);
                }
            }
        }

        /// <summary>
        /// Identifier of the note the comment answers; null when it has none.
        /// </summary>
        public string ParentId
        {
            get { return parentId; }
            set
            {
                if (parentId != value)
                {
                    parentId = value;
                    Raise(_ => ParentId);
                }
            }
        }

        /// <summary>
        /// UTC time of creation.
        /// </summary>
        public DateTime Created
        {
            get { return created; }
            set
            {
                if (created != value)
                {
                    created = value;
                    Raise(_ => Created);
                }
            }
        }
    }
}
