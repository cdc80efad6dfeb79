using System;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides event handling for events that need <see cref="IModelInfo"/>.
    /// </summary>
    public class ModelInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelInfoEventArgs"/> class.
        /// </summary>
        /// <param name="modelInfo">The model info.</param>
        public ModelInfoEventArgs(IModelInfo modelInfo)
        {
            // The model info is required and cannot be replaced afterwards.
            Primitives.Require.ArgumentNotNull(modelInfo, "modelInfo");

            this.ModelInfo = modelInfo;
        }

        /// <summary>
        /// Gets the model info.
        /// </summary>
        public IModelInfo ModelInfo { get; private set; }
    }
}
