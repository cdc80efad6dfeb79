namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// Primitive for relations between primitives.
    /// </summary>
    public sealed class Association : Primitive
    {
        /// <summary>
        /// Name of this library in Reviewers data structure.
        /// </summary>
        public static readonly string LibraryName = "associations";

        /// <summary>
        /// Stays null until Items is set, so readers must handle a null array.
        /// </summary>
        private string[] items = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="Association"/> class.
        /// </summary>
        public Association()
            : base(CreateIdentifier(LibraryName))
        {
        }

        /// <summary>
        /// Gets or sets the items in this association.
        /// </summary>
        public string[] Items
        {
            get
            {
                return this.items;
            }

            // Raises the change event on every assignment, even when the same array is set again.
            set
            {
                this.items = value;
                this.Raise(_ => this.Items);
            }
        }
    }
}
