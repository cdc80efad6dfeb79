using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents a dynamic clipping plane that can be shown and selected in the viewer.
    /// </summary>
    public interface ISelectableClippingPlane : ISelectableItem
    {
        /// <summary>
        /// Gets the dynamic clipping plane.
        /// </summary>
        DynamicClippingPlane DynamicClippingPlane { get; }
    }
}
