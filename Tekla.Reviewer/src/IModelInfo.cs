using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides interface for information used for access to model files, reference models, reference file and model group.
    /// </summary>
    public interface IModelInfo
    {
        /// <summary>
        /// Model file that is managed by <see cref="IModels"/>.
        /// </summary>
        ModelFile ModelFile { get; }

        /// <summary>
        /// Model group that is managed by <see cref="IModels"/>.
        /// </summary>
        ModelGroup ModelGroup { get; }

        /// <summary>
        /// Reference file that is managed by <see cref="IModels"/>.
        /// </summary>
        ReferenceFile ReferenceFile { get; }

        /// <summary>
        /// Reference model that is managed by <see cref="IModels"/>.
        /// </summary>
        ReferenceModel ReferenceModel { get; }
    }
}
