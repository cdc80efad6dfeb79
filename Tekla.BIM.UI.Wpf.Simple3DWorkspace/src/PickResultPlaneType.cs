/*
 * Plane kind in a pick result: none or a face.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    public enum PickResultPlaneType
    {
        None = 0,
        Face = 1
    }
}
