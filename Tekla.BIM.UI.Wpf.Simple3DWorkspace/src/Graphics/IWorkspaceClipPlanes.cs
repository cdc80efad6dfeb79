/*
 * Collection of clip planes with visual state. Add builds a plane from a location and direction
 * and returns it for later Remove and Contains calls.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.Common.Geometry;

    public interface IWorkspaceClipPlanes : IVisualState<IClipPlane>
    {
        int Count { get; }

        void Clear();

        IClipPlane Add(Vector3 location, UnitVector3 direction);

        void Remove(IClipPlane clipPlane);

        bool Contains(IClipPlane clipPlane);
    }
}
