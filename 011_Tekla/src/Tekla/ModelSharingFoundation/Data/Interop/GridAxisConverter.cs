using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data.Primitives;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    internal unsafe struct GridAxisConverter
    {
        // ----------------------------------------------------------------------
        private static Ifc2X3GridAxisType FromNative( ImportCommon.IFC2X3_GridAxisType_e curveType )
        {
            // Unknown native axis types map to NoAxisType instead of throwing, so new native
            // values still convert.
            switch (curveType)
            {
                case ImportCommon.IFC2X3_GridAxisType_e.eAXIS_CURVE_IN:
                    return Ifc2X3GridAxisType.Inner;
                case ImportCommon.IFC2X3_GridAxisType_e.eAXIS_CURVE_OUT:
                    return Ifc2X3GridAxisType.Outer;
                case ImportCommon.IFC2X3_GridAxisType_e.eAXIS_CURVE_SECONDARY:
                    return Ifc2X3GridAxisType.Secondary;
                default:
                    return Ifc2X3GridAxisType.NoAxisType;
            }
        }
    }
}
