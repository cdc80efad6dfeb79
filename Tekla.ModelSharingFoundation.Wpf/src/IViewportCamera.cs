/*
 * Camera setters that a viewport forwards unchanged to its native view; ViewportOpenGL ignores any
 * projection type other than Orthogonal and Perspective.
 */
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.Wpf
{
  public interface IViewportCamera
  {
    void SetCameraOrientation(Vector3 location, UnitVector3 direction, UnitVector3 upVector);
    void SetCameraViewAngle(double viewAngle);
    void SetCameraViewScale(double viewScale);
    void SetProjectionType(ProjectionType projectionType);
  }
}
