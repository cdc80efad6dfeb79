using System.Collections;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents an object that contains the entity collection.
    /// </summary>
    public interface IEntityContainer
    {
        /// <summary>
        /// Gets the collection of entities.
        /// </summary>
        IEnumerable Entities { get; }
    }
}
