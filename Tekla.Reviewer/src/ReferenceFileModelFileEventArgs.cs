using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides event handling for events that need <see cref="ReferenceFile"/> and <see cref="ModelFile"/> pair.
    /// </summary>
    public class ReferenceFileModelFileEventArgs : ModelFileEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceFileModelFileEventArgs"/> class.
        /// </summary>
        /// <param name="referenceFile">The reference file.</param>
        /// <param name="modelFile">The model file.</param>
        public ReferenceFileModelFileEventArgs(ReferenceFile referenceFile, ModelFile modelFile)
            : base(modelFile)
        {
            // The base constructor runs first, so a null model file is reported before a null
            // reference file when both are missing.
            Require.ArgumentNotNull(referenceFile, "referenceFile");

            // Both files are non-null after construction, and the private setters keep them fixed
            // for every handler of the event.
            this.ReferenceFile = referenceFile;
        }

        /// <summary>
        /// Gets the reference file.
        /// </summary>
        public ReferenceFile ReferenceFile { get; private set; }
    }
}
