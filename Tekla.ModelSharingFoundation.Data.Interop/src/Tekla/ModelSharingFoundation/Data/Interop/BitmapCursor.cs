/*
 * The cursor shapes the 3D viewport can show. Members take implicit values from 0 in declaration
 * order, so inserting one shifts every later value.
 */
namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Built-in cursors of the 3D viewport.
    /// </summary>
    public enum BitmapCursor
    {
        ApplicationStarting,
        Cross,
        Hand,
        Help,
        IBeam,
        SlashedCircle,
        SizeAll,
        SizeNorthEastSouthWest,
        SizeNorthSouth,
        SizeNorthWestSouthEast,
        SizeWestEast,
        Wait,
        ZKitHand,
        ZKitHandClosed,
        ZKitCircle,
        ZKitCross,
        ZKitNone
    }
}
