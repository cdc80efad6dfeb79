using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents an object that serves for access to model files, reference models and reference objects.
    /// </summary>
    public interface IModels
    {
        /// <summary>
        /// Returns the <see cref="IModelInfo"/> that corresponds to specified <see cref="ModelFile"/>.
        /// </summary>
        /// <param name="modelFile">A model file.</param>
        /// <returns>The corresponding model info.</returns>
        IModelInfo GetModelInfo(ModelFile modelFile);

        /// <summary>
        /// Returns the <see cref="IModelInfo"/> based on the identifier of model file that is attached to.
        /// </summary>
        /// <param name="referenceObject">A reference object.</param>
        /// <returns>The corresponding model info.</returns>
        IModelInfo GetModelInfo(ReferenceObject referenceObject);

        /// <summary>
        /// Returns corresponded <see cref="Tekla.ModelSharingFoundation.Data.ReferenceObject"/> by identifier.
        /// </summary>
        /// <param name="identifier">The unique identifier of the <see cref="Tekla.ModelSharingFoundation.Data.ReferenceObject"/>.</param>
        /// <returns>The <see cref="Tekla.ModelSharingFoundation.Data.ReferenceObject"/> or <c>null</c> if request is failed.</returns>
        ReferenceObject GetReferenceObject(string identifier);

        /// <summary>
        /// Retrieves the attributes and values for the <see cref="ReferenceObject"/>.
        /// </summary>
        /// <param name="referenceObject">The reference object.</param>
        /// <returns>The name-value pair.</returns>
        IDictionary<string, string> GetAttributes(ReferenceObject referenceObject);

        /// <summary>
        /// Returns the all attribute names.
        /// </summary>
        /// <returns>The names of <see cref="ReferenceObject"/> attributes.</returns>
        IEnumerable<string> GetAttributeNames();

        /// <summary>
        /// Returns the names of <see cref="ReferenceObject"/> attributes which related to specified attribute values.
        /// </summary>
        /// <param name="attributeValue">The attribute value.</param>
        /// <returns>The attributes names.</returns>
        IEnumerable<string> GetAttributeNames(string attributeValue);

        /// <summary>
        /// Returns the all attribute values.
        /// </summary>
        /// <returns>The names of <see cref="ReferenceObject"/> attribute values.</returns>
        IEnumerable<string> GetAttributeValues();

        /// <summary>
        /// Returns the all attribute values which given by reference object.
        /// </summary>
        /// <param name="referenceObject">The reference object.</param>
        /// <returns>The names of <see cref="ReferenceObject"/> attribute values.</returns>
        IEnumerable<string> GetAttributeValues(ReferenceObject referenceObject);

        /// <summary>
        /// Gets the read-only collection of model files that are managed by the current instance.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyObservableCollection<ModelFile> ModelFiles { get; }

        /// <summary>
        /// Gets the read-only collection of model info that are managed by the current instance.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyObservableCollection<IModelInfo> ModelInfos { get; }

        /// <summary>
        /// Occurs when all model files have been loaded.
        /// </summary>
        event System.EventHandler AllLoaded;

        /// <summary>
        /// Occurs when the model file with corresponding model info and reference file has been removed.
        /// </summary>
        event System.EventHandler<ModelFileEventArgs> Removed;
    }
}
