namespace Tekla.Reviewer
{
    using System.ComponentModel;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// Arguments for use when a <see cref="ModelGroup"/> is going to be operated upon.
    /// </summary>
    public class ModelGroupCancelEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelGroupCancelEventArgs"/> class.
        /// </summary>
        /// <param name="modelGroup">The <see cref="ModelGroup"/> to operate upon.</param>
        public ModelGroupCancelEventArgs(ModelGroup modelGroup)
        {
            // A null group is rejected so handlers can inspect it without checking. Cancel starts
            // false, and a handler sets it to ask that the operation not proceed.
            Require.ArgumentNotNull(modelGroup, "modelGroup");
            this.ModelGroup = modelGroup;
        }

        /// <summary>
        /// Gets the model group to operate upon.
        /// </summary>
        public ModelGroup ModelGroup
        {
            get;

            private set;
        }
    }
}
