using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents a library of modelfiles.
    /// </summary>
    public interface IModelFiles : ILibrary<ModelFile>
    {
        /// <summary>
        /// Refresh the modelfile refrence with one present in updatepath         
        /// </summary>
        /// <param name="modelFile">Modelfile object which need to be refreshed.</param>
        /// <param name="updatePath">Absolute path which contains updated modelFile.</param>
        void RefreshFromPath(ModelFile modelFile, string updatePath);

        /// <summary>
        /// Retrieve a ModelFile for the specified path.        
        /// </summary>
        /// <param name="pathToFile">The path to the file.</param>
        /// <param name="errorHandler">The error handler.</param>
        /// <returns>The modfile object.</returns>
        ModelFile Load(string pathToFile, ErrorHandlerCallback<string> errorHandler = null);
    }
}
