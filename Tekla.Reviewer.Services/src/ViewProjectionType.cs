/*
 * The two camera projection modes a view can use.
 */
namespace Tekla.Reviewer.Services
{
    public enum ViewProjectionType
    {
        Orthogonal,
        Perspective
    }
}
