using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides interface for mapping <see cref="ReferenceObject"/> to <see cref="ISelectableEntity"/> and vice versa. 
    /// </summary>
    public interface ISelectableEntityIndex
    {
        /// <summary>
        /// Returns the <see cref="ISelectableEntity"/> for specified <see cref="ReferenceObject"/> object.
        /// </summary>
        /// <param name="identifier">The identifier of the reference object.</param>
        /// <returns>The selectable item or <c>null</c> if reference object with specified identifier is not found.</returns>
        ISelectableEntity GetSelectableEntity(string identifier);

        /// <summary>
        /// Returns the <see cref="ISelectableEntity"/> for specified <see cref="ReferenceObject"/> object.
        /// </summary>
        /// <param name="referenceObject">The reference object which managed by selectable entity.</param>
        /// <returns>The selectable entity or <c>null</c> if reference object is not found.</returns>
        ISelectableEntity GetSelectableEntity(ReferenceObject referenceObject);
    }
}
