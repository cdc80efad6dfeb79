/*
 * Journal record of a grid plane being attached or detached. The constructor stores the plane and
 * the modifier, and both have private setters.
 */
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records
{
  public enum GridPlaneModifier
  {
    Attach,
    Detach
  }

  public class GridPlaneChange : Record
  {
    public GridPlaneChange(GridPlane gridPlane, GridPlaneModifier modifier)
    {
      this.GridPlane = gridPlane;
      this.Modifier = modifier;
    }

    public GridPlane GridPlane { get; private set; }

    public GridPlaneModifier Modifier { get; private set; }
  }
}
