using System;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides event handling for events that need <see cref="ReferenceModel"/>.
    /// </summary>
    public class ReferenceModelEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceModelEventArgs"/> class.
        /// </summary>
        /// <param name="referenceModel">The reference model.</param>
        public ReferenceModelEventArgs(ReferenceModel referenceModel)
        {
            // The reference model is required and the private setter keeps it fixed after
            // construction.
            Require.ArgumentNotNull(referenceModel, "referenceModel");

            this.ReferenceModel = referenceModel;
        }

        /// <summary>
        /// Gets the reference model.
        /// </summary>
        public ReferenceModel ReferenceModel { get; private set; }
    }
}
