/*
 * Adds, updates and removes models shown in a viewport, identified by IModelInfo.
 */
namespace Tekla.Reviewer.Services
{
    public interface IViewportContent : IClippingPlanes, ITemporaryGraphics
    {
        void AddModel(IModelInfo modelInfo);

        void UpdateModel(IModelInfo modelInfo);

        void RemoveModel(IModelInfo modelInfo);
    }
}
