/*
 * Cursor shapes that ViewportOpenGL.CreateCursor maps one-to-one onto native cursors, throwing
 * ArgumentOutOfRangeException for any other value.
 */
namespace Tekla.ModelSharingFoundation.Wpf
{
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
  };
}
