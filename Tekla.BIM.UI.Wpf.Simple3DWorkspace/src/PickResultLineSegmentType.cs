/*
 * Segment kind in a pick result: none or an edge.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    public enum PickResultLineSegmentType
    {
        None = 0,
        Edge = 1
    }
}
