namespace Tekla.Reviewer
{
    using System;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// Arguments for use when the data related to a <see cref="ModelGroup"/> is needed.
    /// </summary>
    public class ModelGroupEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModelGroupEventArgs"/> class.
        /// </summary>
        /// <param name="modelGroup">The <see cref="ModelGroup"/> to include.</param>
        public ModelGroupEventArgs(ModelGroup modelGroup)
        {
            // Rejected here so handlers can read ModelGroup without a null check.
            Require.ArgumentNotNull(modelGroup, "modelGroup");
            this.ModelGroup = modelGroup;
        }

        /// <summary>
        /// Gets the model group.
        /// </summary>
        public ModelGroup ModelGroup
        {
            get;

            // Set only by the constructor, so the group stays fixed for the lifetime of these
            // arguments.
            private set;
        }
    }
}
