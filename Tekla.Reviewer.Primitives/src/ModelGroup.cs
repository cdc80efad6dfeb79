namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// A primitive that represents a model reference group. These groups represent a reference in
    /// user's Windows explorer, folder or file based, and reviewer needs them to open files from the
    /// local file system whenever the files are synchronized.
    /// </summary>
    public sealed class ModelGroup : NamedPrimitive
    {
        /// <summary>
        /// The name of the library that contains model groups.
        /// </summary>
        public static readonly string LibraryName = "modelgroups";

        private bool newVersionAvailable;
        /// <summary>
        /// IsExpanded starts true for a new group.
        /// </summary>
        private bool expanded = true;

        /// <summary>
        /// Initializes a new instance of a model group.
        /// </summary>
        public ModelGroup()
            : base(CreateIdentifier(LibraryName))
        {
        }

        /// <summary>
        /// Gets or sets whether the ModelGroup is expanded in user interface or not.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return this.expanded;
            }
            set
            {
                // No change check: every assignment raises PropertyChanged, unlike
                // NewVersionAvailableInGroup, which raises only on a real change.
                this.expanded = value;
                this.Raise(_ => this.IsExpanded);
            }
        }

        /// <summary>
        /// Gets or sets a new version is available in model group or not.
        /// </summary>
        public bool NewVersionAvailableInGroup
        {
            get
            {
                return this.newVersionAvailable;
            }
            set
            {
                // Raises only when the flag actually flips.
                if (this.newVersionAvailable != value)
                {
                    this.newVersionAvailable = value;
                    this.Raise(_ => this.NewVersionAvailableInGroup);
                }
            }
        }
    }
}
