using System.Collections.Generic;
using System.Collections.Specialized;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.Services
{
    /// <summary>
    /// Interface for the manager that manages associations between selectable items and primitives.
    /// </summary>
    public interface IAssociationManager : INotifyCollectionChanged
    {
        /// <summary>
        /// Creates the new association between the specified primitive and the specified model item.
        /// </summary>
        /// <param name="first">A one item in the creating association.</param>
        /// <param name="second">A one item in the creating association.</param>
        /// <returns><c>True</c> if the  association is created; otherwise, <c>false</c>.</returns>
        bool CreateAssociation(Primitive first, ISelectableEntity second);

        /// <summary>
        /// Creates the new association between the specified first primitive and the following one.
        /// </summary>
        /// <param name="first">A one item in the creating association.</param>
        /// <param name="second">A one item in the creating association.</param>
        /// <returns><c>True</c> if the  association is created; otherwise, <c>false</c>.</returns>
        bool CreateAssociation(Primitive first, Primitive second);

        /// <summary>
        /// Removes the new association between the specified primitive and the specified model item.
        /// </summary>        
        /// <param name="first">A one item in the removing association.</param>
        /// <param name="second">A one item in the removing association.</param>
        /// <returns><c>True</c> if the  association is removed; otherwise, <c>false</c>.</returns>
        bool RemoveAssociation(Primitive first, ISelectableEntity second);

        /// <summary>
        /// Removes the new association between the specified first primitive and the following one.
        /// </summary>        
        /// <param name="first">A one item in the removing association.</param>
        /// <param name="second">A one item in the removing association.</param>
        /// <returns><c>True</c> if the  association is removed; otherwise, <c>false</c>.</returns>
        bool RemoveAssociation(Primitive first, Primitive second);

        /// <summary>
        /// Removes all associated objects with specified primitive collection.
        /// </summary>
        /// <param name="primitive">An object that should be observed.</param>
        /// <returns><c>True</c> if the items are remove are removed; otherwise, <c>false</c>.</returns>
        bool RemoveAllAssociations(Primitive primitive);        
        
        /// <summary>
        /// Associates the specified objects.
        /// </summary>        
        /// <param name="primitive">The primitive.</param>
        /// <param name="entities">The association items.</param>
        /// <returns><c>True</c> if the items are exchanged; otherwise, <c>false</c>.</returns>
        bool Associate(Primitive primitive, IEnumerable<ISelectableEntity> entities);

        /// <summary>
        /// Creates the new association between the specified objects.
        /// </summary>        
        /// <param name="primitive">The primitive.</param>
        /// <param name="entities">The association items.</param>
        /// <returns><c>True</c> if the new association is created; otherwise, <c>false</c>.</returns>
        bool CreateAssociation(Primitive primitive, IEnumerable<ISelectableEntity> entities);

        /// <summary>
        /// Removes the new association between the specified objects.
        /// </summary>        
        /// <param name="primitive">The primitive.</param>
        /// <param name="entities">The association items.</param>
        /// <returns><c>True</c> if the  association is removed; otherwise, <c>false</c>.</returns>
        bool RemoveAssociation(Primitive primitive, IEnumerable<ISelectableEntity> entities);
        
        /// <summary>
        /// Gets the associated objects for the specified object.
        /// </summary>
        /// <para>The association returns by type: <typeparamref name="TResultType"/>.</para>
        /// <param name="primitive">The primitive.</param>
        IEnumerable<TResultType> GetAssociations<TResultType>(Primitive primitive);

        /// <summary>
        /// Gets the associated objects for the specified object.
        /// </summary>
        /// <para>The association returns by type: <typeparamref name="TResultType"/>.</para>
        /// <param name="entity">The entity.</param>
        IEnumerable<TResultType> GetAssociations<TResultType>(ISelectableEntity entity);
    }
}
