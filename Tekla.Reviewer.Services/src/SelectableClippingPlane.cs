/*
 * Wraps a dynamic clipping plane as a selectable item. The world bounding box passed to the
 * constructor becomes its extents, so it takes part in selection the same way other items do.
 */
using System;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer;
using Tekla.Common.Geometry;

namespace Tekla.Reviewer.Services
{
    public class SelectableClippingPlane : SelectableItem, ISelectableClippingPlane
    {
        private readonly DynamicClippingPlane _dynamicClippingPlane;

        public SelectableClippingPlane(DynamicClippingPlane dynamicClippingPlane, AxisAlignedBox3 worldBoundingBox)
        {
            // A null plane is rejected at construction. The box is stored exactly as given,
            // without any check.
            if (dynamicClippingPlane == null)
                throw new ArgumentNullException("dynamicClippingPlane");

            _dynamicClippingPlane = dynamicClippingPlane;
            BoundingBox = worldBoundingBox;
        }

        public override AxisAlignedBox3 BoundingBox { get; protected set; }

        public DynamicClippingPlane DynamicClippingPlane
        {
            get { return _dynamicClippingPlane; }
        }
    }
}
