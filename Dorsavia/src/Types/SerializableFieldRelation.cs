namespace Dorsavia.Types
{
    /// <summary>
    /// Kinds of relation a serializable field can have; None is the zero value, so an unset field
    /// reads as not a relation.
    /// </summary>
    public enum SerializableFieldRelation
    {

        /// <summary>
        /// <p>Not a relation field.</p>
        /// </summary>
        None = 0,

        /// <summary>
        /// <p>One-to-one relation.</p>
        /// </summary>
        OneToOne = 1,

        /// <summary>
        /// <p>Many-to-one relation.</p>
        /// </summary>
        ManyToOne = 2,

        /// <summary>
        /// <p>One-to-many relation.</p>
        /// </summary>
        OneToMany = 3,

        /// <summary>
        /// <p>Many-to-many relation.</p>
        /// </summary>
        ManyToMany = 4
    }
}
