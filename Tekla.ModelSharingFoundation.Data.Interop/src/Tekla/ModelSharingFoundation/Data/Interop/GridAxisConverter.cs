/*
 * Converts a native IFC2X3 grid axis into a managed Ifc2X3GridAxis. The two FromNative overloads
 * are chosen by parameter type, and the public one calls the private enum mapping for the axis
 * type.
 */
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data.Primitives;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    internal unsafe struct GridAxisConverter
    {
        // ----------------------------------------------------------------------
        public static Ifc2X3GridAxis FromNative( ImportCommon.IFC2X3_GridAxis_s* axis )
        {
            // Start and End are each read as three coordinates x, y and z and joined into one
            // segment.
            return new Ifc2X3GridAxis( StringConverter.FromNative( axis->AxisTag ), FromNative( axis->AxisType ),
                    new Segment3( new Vector3( axis->Start[0], axis->Start[1], axis->Start[2] ), new Vector3( axis->End[0], axis->End[1], axis->End[2] ) ) );
        }

        // ----------------------------------------------------------------------
        private static Ifc2X3GridAxisType FromNative( ImportCommon.IFC2X3_GridAxisType_e curveType )
        {
            switch (curveType)
            {
                case ImportCommon.IFC2X3_GridAxisType_e.eAXIS_CURVE_IN:
                    return Ifc2X3GridAxisType.Inner;
                case ImportCommon.IFC2X3_GridAxisType_e.eAXIS_CURVE_OUT:
                    return Ifc2X3GridAxisType.Outer;
                case ImportCommon.IFC2X3_GridAxisType_e.eAXIS_CURVE_SECONDARY:
                    return Ifc2X3GridAxisType.Secondary;
                // Any value outside the three curve types maps to NoAxisType rather than throwing.
                default:
                    return Ifc2X3GridAxisType.NoAxisType;
            }
        }
    }
}
