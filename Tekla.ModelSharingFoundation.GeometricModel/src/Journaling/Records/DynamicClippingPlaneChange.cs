/*
 * Journal record naming a dynamic clipping plane and whether it was attached, detached or updated.
 * The constructor sets both values, and because the setters are private only the class can change
 * them afterwards.
 */
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records
{
  public enum DynamicClippingPlaneModifier
  {
    Attach,
    Detach,
    Update
  }

  public class DynamicClippingPlaneChange : Record
  {
    public DynamicClippingPlaneChange(DynamicClippingPlane plane, DynamicClippingPlaneModifier modifier)
    {
      this.Plane = plane;
      this.Modifier = modifier;
    }

    public DynamicClippingPlane Plane { get; private set; }

    public DynamicClippingPlaneModifier Modifier { get; private set; }
  }
}
