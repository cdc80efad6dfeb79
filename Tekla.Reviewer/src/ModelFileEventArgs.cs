using System;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides event handling for events that need <see cref="ModelFile"/>.
    /// </summary>
    public class ModelFileEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelFileEventArgs"/> class.
        /// </summary>
        /// <param name="modelFile">The model file.</param>
        public ModelFileEventArgs(ModelFile modelFile)
        {
            // A model file is required; the check runs before assignment, so a constructed
            // instance never holds a null ModelFile.
            Require.ArgumentNotNull(modelFile, "modelFile");

            this.ModelFile = modelFile;
        }

        /// <summary>
        /// Gets the model file.
        /// </summary>
        public ModelFile ModelFile { get; private set; }
    }
}
