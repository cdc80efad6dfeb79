/*
 * Point kind in a pick result, numbered from None at 0 to Center at 6.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    public enum PickResultPointType
    {
        None = 0,
        CornerPoint = 1,
        EdgePoint = 2,
        EdgeMiddlePoint = 3,
        FacePoint = 4,
        MousePoint = 5,
        Center = 6
    }
}
