using System;
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Interface for access to reference objects, reference models and reference object attribute sets .
    /// </summary>
    /// <remarks><b>IReferenceObjects</b> class allow to feel reference model metadata from model file.</remarks>
    public interface IReferenceObjects
    {
        /// <summary>
        /// Clears automaton.
        /// <para><see cref="ReferenceModels"/> and <see cref="ReferenceObjects"/> are cleared.</para>
        /// </summary>
        void Clear();

        /// <summary>
        /// Adds the reference model to the automaton with specifiec attacked model file.
        /// </summary>
        /// <param name="referenceModel">The reference model to add.</param>
        /// <param name="modelFile">The attached model file.</param>
        void Add(ReferenceModel referenceModel, ModelFile modelFile = null);

        /// <summary>
        /// Removes the reference model from the automaton.
        /// </summary>
        /// <param name="referenceModel">The reference model to remove.</param>
        void Remove(ReferenceModel referenceModel);
        
        /// <summary>
        /// Gets the sequence of reference objects that contain attribute which value is following the criteria.
        /// </summary>
        /// <para>The element of the returned sequence is unique. A combination of identifier and <see cref="ModelObject.FileNameID"/> 
        /// values is dictated as unique.</para>
        /// <param name="predicate">
        /// A user-supplied function that is applied to each attribute. 
        /// <para>The predicate is called until an element is found. Only the remaining sequence of reference objects are 
        /// included in the results set.</para>
        /// </param>
        /// <returns>A sequence of reference objects.</returns>
        IEnumerable<ReferenceObject> Find(Func<ReferenceObjectAttribute, bool> predicate);

        /// <summary>
        /// Gets the sequence of reference objects that contain attribute set which member is following the criteria.
        /// </summary>
        /// <para>The element of the returned sequence is unique. A combination of identifier and <see cref="ModelObject.FileNameID"/> 
        /// values is dictated as unique.</para>
        /// <param name="predicate">
        /// A user-supplied function that is applied to each attribute set. 
        /// <para>The predicate is called until an element is found. Only the remaining sequence of reference objects are 
        /// included in the results set.</para>
        /// </param>
        /// <returns>A sequence of reference objects.</returns>
        IEnumerable<ReferenceObject> Find(Func<ReferenceObjectAttributeSet, bool> predicate);

        /// <summary>
        /// Retreives the reference model with specified reference object information that contains the reference model identifier.
        /// </summary>
        /// <param name="referenceObject">The reference information that from which the method can extract the reference model identifier.</param>
        /// <returns>The reference model that isn't <c>null</c> if reference model is found; otherwise, <c>null</c>.</returns>
        ReferenceModel GetReferenceModel(ReferenceObject referenceObject);

        /// <summary>
        /// Returns all reference object attribute sets that contains reference object.
        /// </summary>
        /// <param name="referenceObject">The reference object which should be in reference object sets.</param>
        /// <returns>The sequence of all reference object attributes sets.</returns>
        IEnumerable<ReferenceObjectAttributeSet> GetReferenceObjectAttributeSets(ReferenceObject referenceObject);

        /// <summary>
        /// Returns all reference objects that contains reference object attribute set.
        /// </summary>
        /// <param name="referenceObjectAttributeSet">The reference object attribute set which should be in reference objects.</param>
        /// <returns>The sequence of all reference objects.</returns>
        IEnumerable<ReferenceObject> GetReferenceObjects(ReferenceObjectAttributeSet referenceObjectAttributeSet);

        /// <summary>
        /// Gets the reference objects that contains the specified identifier.
        /// </summary>
        /// <param name="identifier">The attribute value.</param>
        /// <returns>The sequence of all reference objects</returns>
        IEnumerable<ReferenceObject> this[string identifier] { get; }

        /// <summary>
        /// Gets the sequence of <see cref="ReferenceModel"/> objects that available in the automaton.
        /// </summary>
        /// <see cref="Add"/> <see cref="Remove"/>
        IEnumerable<ReferenceModel> ReferenceModels { get; }

        /// <summary>
        /// Gets the sequence of <see cref="ReferenceObject"/> objects that available in the automaton.
        /// </summary>
        /// <para>The element of the returned sequence is unique. A combination of identifier and ModelObject.FileNameID 
        /// values is dictated as unique.</para>        
        /// <see cref="Add"/> <see cref="Remove"/>
        IEnumerable<ReferenceObject> ReferenceObjects { get; }

        /// <summary>
        /// Gets the sequence of <see cref="ReferenceObjectAttributeSet"/> objects that available in the automaton.
        /// </summary>
        /// <see cref="Add"/> <see cref="Remove"/>
        IEnumerable<ReferenceObjectAttributeSet> ReferenceObjectAttributeSets { get; }
        
        /// <summary>
        /// Occurs when reference model is added to collection.
        /// </summary>
        event EventHandler<ReferenceModelEventArgs> Added;

        /// <summary>
        /// Occurs when reference model is removed from collection.
        /// </summary>
        event EventHandler<ReferenceModelEventArgs> Removed;
    }    
}
