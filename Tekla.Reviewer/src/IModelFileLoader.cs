using System;
using System.Collections.ObjectModel;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides the interface for the model file loading service.
    /// </summary>    
    public interface IModelFileLoader
    {
        /// <summary>
        /// Clear the loader collection (including cleanup resource must be preserved).
        /// </summary>
        void Clear();

        /// <summary>
        /// Adds a model file to the loader.
        /// </summary>
        /// <param name="modelFile">The model file to add.</param>
        void Add(ModelFile modelFile);

        /// <summary>
        /// Removes the specified model file from the loader.
        /// </summary>
        /// <param name="modelFile">The model file to remove.</param>
        void Remove(ModelFile modelFile);
        
        /// <summary>
        /// Gets the model file that corresponds to the specified reference file.
        /// </summary>
        /// <param name="referenceFile">The reference file whose converted form is returned.</param>
        /// <returns>
        /// The corresponding model file or <c>null</c>
        /// when specified reference file does not exist.
        /// </returns>
        ModelFile GetModelFile(ReferenceFile referenceFile);

        /// <summary>
        /// Gets the reference file that corresponds to the specified model file.
        /// </summary>
        /// <param name="modelFile">The model file whose reference form is returned.</param>
        /// <returns>
        /// The corresponding model file or <c>null</c>
        /// when specified model file does not exist.
        /// </returns>
        ReferenceFile GetReferenceFile(ModelFile modelFile);        
        
        /// <summary>
        /// Gets the read-only collection of model files which are pending onto another operation.
        /// </summary>
        ReadOnlyObservableCollection<ModelFile> PendingModelFiles { get; }
        
        /// <summary>
        /// Gets the read-only collection of model files which are currently being loaded.
        /// </summary>
        ReadOnlyObservableCollection<ModelFile> LoadingModelFiles { get; }
        
        /// <summary>
        /// Gets the read-only collection of model files which are loaded and are available for display.
        /// </summary>
        ReadOnlyObservableCollection<ModelFile> LoadedModelFiles { get; }

        /// <summary>
        /// Event that occurs when a model file is pending onto another operation.
        /// </summary>
        event EventHandler<ModelFileEventArgs> Pending;
        
        /// <summary>
        /// Event that occurs when a model file has stopped pending operation. 
        /// <para>Use this event to distinguish started loading from pending loading.</para>
        /// </summary>
        event EventHandler<ModelFileEventArgs> PendingCancelled;
        
        /// <summary>
        /// Event that occurs when a model file has strted loading process.
        /// </summary>
        event EventHandler<ReferenceFileModelFileEventArgs> Loading;

        /// <summary>
        /// Event that occurs when a model file loading has progressed to the next unit.
        /// </summary>
        event EventHandler<ReferenceFileModelFileEventArgs> LoadingProgress;
        
        /// <summary>
        /// Event that occurs when a model file loading has failed.
        /// </summary>
        event EventHandler<ReferenceFileModelFileEventArgs> LoadingFailed;

        /// <summary>
        /// Event that occurs when a model file loading has been canceled.
        /// </summary>
        event EventHandler<ReferenceFileModelFileEventArgs> LoadingCancelled;

        /// <summary>
        /// Event that occurs when a model file has been loaded.
        /// </summary>
        event EventHandler<ReferenceFileModelFileEventArgs> Loaded;

        /// <summary>
        /// Event that occurs when a model file has been unloaded.
        /// </summary>
        event EventHandler<ReferenceFileModelFileEventArgs> Unloaded;
        
        /// <summary>
        /// Event that occurs when all load operations have been completed.
        /// </summary>
        event EventHandler AllLoaded;

        /// <summary>
        /// Event that occurs when all unload operations have been completed.
        /// </summary>
        event EventHandler AllUnloaded;
    }     
}
