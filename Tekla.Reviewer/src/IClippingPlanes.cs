using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Interface for managing clipping planes.
    /// </summary>
    public interface IClippingPlanes
    {
        /// <summary>
        /// Adds a dynamic clipping plane to the viewer.
        /// </summary>
        /// <param name="dynamicClippingPlane">The dynamic clipping plane to add.</param>
        void AddDynamicClippingPlane(DynamicClippingPlane dynamicClippingPlane);

        /// <summary>
        /// Removes a dynamic clipping plane from the viewer.
        /// </summary>
        /// <param name="dynamicClippingPlane">The dynamic clipping plane to remove.</param>
        void RemoveDynamicClippingPlane(DynamicClippingPlane dynamicClippingPlane);

        /// <summary>
        /// Clears all dynamic clipping planes from the viewer.
        /// </summary>
        void ClearDynamicClippingPlanes();

        /// <summary>
        /// Gets the active dynamic clipping planes.
        /// </summary>
        IEnumerable<DynamicClippingPlane> DynamicClippingPlanes { get; }
    }
}
