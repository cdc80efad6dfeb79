/*
 * Journal record that pairs a dynamic clipping plane with the state it entered. Both values are
 * fixed by the constructor, since their setters are private.
 */
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records
{
  public class DynamicClippingPlaneStateChange : Record
  {
    public DynamicClippingPlaneStateChange(DynamicClippingPlane plane, DynamicClippingPlaneState state)
    {
      this.Plane = plane;
      this.State = state;
    }

    public DynamicClippingPlane Plane { get; private set; }

    public DynamicClippingPlaneState State { get; private set; }
  }
}
