using System;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Data object for dynamic clipping plane change event.
    /// </summary>
    public class DynamicClippingPlaneChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicClippingPlaneChangedEventArgs"/> class.
        /// </summary>
        /// <param name="dynamicClippingPlane">The dynamic clipping plane.</param>
        public DynamicClippingPlaneChangedEventArgs(DynamicClippingPlane dynamicClippingPlane)
        {
            // Handlers get the live plane, not a copy of its values, so they read its current
            // position and direction.
            this.DynamicClippingPlane = dynamicClippingPlane;
        }

        /// <summary>
        /// Gets the dynamic clipping plane.
        /// </summary>
        /// <value>
        /// The dynamic clipping plane.
        /// </value>
        public DynamicClippingPlane DynamicClippingPlane { get; private set; }
    }
}
