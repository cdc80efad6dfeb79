/*
 * Wraps an interop renderer, built from a view binding, that draws the bound model into a bitmap.
 * A caller sets the camera, projection and size properties first and then calls Render, which
 * passes them to the wrapped renderer's orthogonal or perspective method. The wrapped renderer is
 * owned by this instance and is released through Dispose.
 */
using System;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using BmpRenderer = Tekla.ModelSharingFoundation.Data.Interop.BitmapRenderer;
using System.Drawing;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
  public class BitmapRenderer : IDisposable
  {
    private readonly BmpRenderer bitmapRenderer;

    public BitmapRenderer(ViewBinding viewBinding)
    {
      bitmapRenderer = new BmpRenderer(viewBinding.InternalBinding);
    }

    public Vector3 CameraLocation { get; set; }

    public UnitVector3 CameraDirection { get; set; }

    public UnitVector3 CameraUpVector { get; set; }

    public Double CameraViewScale { get; set; }

    public Double CameraViewAngle { get; set; }

    public ProjectionType ProjectionType { get; set; }

    public Int32 Width { get; set; }

    public Int32 Height { get; set; }

    public Bitmap Render()
    {
      Bitmap bmp = null;

      // Only the two listed projection types produce an image; any other ProjectionType value
      // leaves bmp null, and null is returned.
      switch (ProjectionType)
      {
        case ProjectionType.Orthogonal:
          bmp = bitmapRenderer.RenderToOrthogonal(CameraLocation, CameraDirection, CameraUpVector, Width, Height, CameraViewScale);
          break;
        case ProjectionType.Perspective:
          // The view angle is clamped to at least 1.0, so 0.5 or 0 becomes 1.0 while 30 passes
          // unchanged.
          double vAngle = (CameraViewAngle > 1.0) ? CameraViewAngle : 1.0;
          bmp = bitmapRenderer.RenderToPerspective(CameraLocation, CameraDirection, CameraUpVector, Width, Height, vAngle);
          break;
      }

      return bmp;
    }

    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The wrapped renderer is disposed only on the explicit Dispose path, where disposing is true.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        bitmapRenderer.Dispose();
      }
    }

    #endregion
  }
}
