namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// Base class for primitives that has a name.
    /// </summary>
    public abstract class NamedPrimitive : Primitive
    {
        /// <summary>
        /// Name starts as an empty string, but the setter accepts null.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// The name of this primitive.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // String comparison is by value, so assigning an equal name raises no event.
                if (this.name != value)
                {
                    this.name = value;
                    this.Raise(_ => this.Name);
                }
            }
        }

        /// <summary>
        /// Constructs new <see cref="NamedPrimitive"/> with specified identifier.
        /// </summary>
        /// <param name="identifier">Primitive identifier.</param>
        protected NamedPrimitive(string identifier) : base(identifier)
        {
        }
    }
}
