using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Tekla.Reviewer.Primitives;
using Tekla.ModelSharingFoundation.Data;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using System.Linq;

namespace Tekla.Reviewer
{
    /// <summary>
    /// A class containing the entirety of loaded models in a ModelSharing project, including their parts.
    /// </summary>
    public interface IModelParts : INotifyPropertyChanged
    {
        /// <summary>
        /// Clears all added models and relevant libraries 
        /// </summary>
        void Clear();

        /// <summary>
        /// Adds a model to the ModelParts
        /// </summary>
        /// <param name="modelFile">The modelfile to be added</param>
        /// <returns>The added model.</returns>
        Model Add(ModelFile modelFile);

        /// <summary>
        /// Removes a model from the ModelParts
        /// </summary>
        /// <param name="modelFile">The modelfile to be removed</param>
        /// <returns>The removed model.</returns>
        Model Remove(ModelFile modelFile);


        /// <summary>
        /// Retrives a Model class given a modelfile
        /// </summary>
        /// <param name="modelFile">The modelfile for which the model should be returned</param>
        /// <returns>The Model object corresponding to the given modelFile</returns>
        Model GetModel(ModelFile modelFile);

        /// <summary>
        /// Retrieves a part given its reference object.
        /// </summary>
        /// <param name="referenceObject">The reference object.</param>
        /// <returns></returns>
        ModelPart GetPart(ReferenceObject referenceObject);

        /// <summary>
        /// Retrieves a collection of parts given their unique identifier.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns></returns>
        IEnumerable<ModelPart> GetParts(string identifier);

        /// <summary>
        /// Gets parts from reference objects.
        /// </summary>
        /// <param name="referenceObjects"></param>
        /// <returns></returns>
        IEnumerable<ModelPart> GetParts(IEnumerable<ReferenceObject> referenceObjects);

        /// <summary>
        /// Gets parts from a reference object attribute sets
        /// </summary>
        /// <param name="referenceObjectAttributeSet"></param>
        /// <returns></returns>
        IEnumerable<ModelPart> GetParts(ReferenceObjectAttributeSet referenceObjectAttributeSet);

        /// <summary>
        /// Returns all model parts satisfying a certain predicate.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        /// <returns></returns>
        IEnumerable<ModelPart> GetParts(Func<ReferenceObjectAttributeSet, bool> predicate);


        /// <summary>
        /// Returns the parts on the named presentation layer. The names it accepts are the ones
        /// listed by PresentationLayers.
        /// </summary>
        IEnumerable<ModelPart> GetPartsInPresentationLayer(string presentationLayer);

        /// <summary>
        /// Gets the loaded models.
        /// </summary>
        /// <value>
        /// The models.
        /// </value>
        IEnumerable<Model> Models { get; }

        /// <summary>
        /// Gets the loaded models.
        /// </summary>
        /// <value>
        /// The models.
        /// </value>
        IEnumerable<Model> LoadedModels { get; }

        /// <summary>
        /// Event fired when a Model is added.
        /// </summary>
        event EventHandler<EventArgs<Model>> Adding;
        /// <summary>
        /// Event fired when a Model is added.
        /// </summary>
        event EventHandler<EventArgs<Model>> Added;
        /// <summary>
        /// Event fired when a Model is removed.
        /// </summary>
        event EventHandler<EventArgs<Model>> Removing;
        /// <summary>
        /// Event fired when a Model is removed.
        /// </summary>
        event EventHandler<EventArgs<Model>> Removed;
        /// <summary>
        /// Event fired when a Model starts loading from disk.
        /// </summary>
        event EventHandler<EventArgs<Model>> Loading;
        /// <summary>
        /// Event fired when a Model has been loaded.
        /// </summary>
        event EventHandler<EventArgs<Model>> Loaded;
        /// <summary>
        /// Event fired when the load of a Model has failed.
        /// </summary>
        event EventHandler<EventArgs<Model>> Failed;
        /// <summary>
        /// Event fired when the first Model is added.
        /// </summary>
        event EventHandler First;
        /// <summary>
        /// Event fired when no Models are loading, or have yet to load.
        /// </summary>
        event EventHandler Ready;
        /// <summary>
        /// Event fired when all Models are removed.
        /// </summary>
        event EventHandler Empty;
        /// <summary>
        /// Gets all parts of all loaded models.
        /// </summary>
        /// <value>
        /// The parts.
        /// </value>
        IEnumerable<ModelPart> Parts { get; }

        /// <summary>
        /// Presentation layer names across the loaded models. These are the values
        /// GetPartsInPresentationLayer accepts.
        /// </summary>
        IEnumerable<string> PresentationLayers { get; }

        /// <summary>
        /// Attribute sets of the loaded models. These are the sets the GetParts overloads that take
        /// attribute sets match against.
        /// </summary>
        IEnumerable<ReferenceObjectAttributeSet> AttributeSets { get; }

        /// <summary>
        /// Gets a value indicating whether a model is loading.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is loading; otherwise, <c>false</c>.
        /// </value>
        bool IsLoading { get; }

        /// <summary>
        /// Gets or sets the directory for a temporary cache.
        /// </summary>
        /// <value>
        /// The directory path.
        /// </value>
        string CacheDirectory { get; set; }
    }
}
