/*
 * Line kind in a pick result: None is 0 and Arc is 1 implicitly.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    public enum PickResultLineType
    {
        None,
        Arc
    }
}
