namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// <para>
    /// A primitive that describes a link. It consists of a type that indicates which
    /// entities are the source and target of the link and an identifier.
    /// </para>
    /// <para>
    /// A link is not a domain primitive but represents how other domain primitives are
    /// connected.
    /// </para>
    /// </summary>
    public sealed class Link : Primitive
    {
        /// <summary>
        /// The name of the library that contains links.
        /// </summary>
        public static readonly string LibraryName = "links";

        private string typeName;
        private string source;
        /// <summary>
        /// To starts as an empty array, but the setter stores whatever it is given, null included.
        /// </summary>
        private string[] targets = new string[] { };

        /// <summary>
        /// Creates a link.
        /// </summary>
        public Link()
            : base(CreateIdentifier(LibraryName))
        {
        }

        /// <summary>
        /// Gets or sets the link type.
        /// </summary>
        public string TypeName
        {
            get
            {
                return this.typeName;
            }
            set
            {
                // String comparison is by value, so assigning an equal name raises nothing.
                if (this.typeName != value)
                {
                    this.typeName = value;
                    this.Raise(_ => this.TypeName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the source the link is from.
        /// </summary>
        public string From
        {
            get
            {
                return this.source;
            }
            set
            {
                if (this.source != value)
                {
                    this.source = value;
                    this.Raise(_ => this.From);
                }
            }
        }

        /// <summary>
        /// Gets or sets the target or targets the link references.
        /// </summary>
        /// <remarks>Link type defines whether link can represent multiple target references.</remarks>
        public string[] To
        {
            get
            {
                return this.targets;
            }
            set
            {
                // No change check: every assignment raises, even with the same array. Target
                // counts from LinkType.MinTargets and MaxTargets are not checked here.
                this.targets = value;
                this.Raise(_ => this.To);
            }
        }
    }
}
