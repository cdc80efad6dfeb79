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
