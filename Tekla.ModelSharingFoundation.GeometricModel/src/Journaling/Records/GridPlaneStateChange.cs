/*
 * Journal record of a grid plane together with a state for each of its grid lines.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records
{
  public class GridPlaneStateChange : Record
  {
    public GridPlaneStateChange(GridPlane gridPlane, IDictionary<GridLine, GridLineState> gridLinesStates)
    {
      this.GridPlane = gridPlane;
      // Copying keeps the record unchanged if the caller later edits its dictionary. A null
      // argument throws ArgumentNullException.
      this.GridLinesStates = new Dictionary<GridLine, GridLineState>(gridLinesStates);
    }

    public GridPlane GridPlane { get; private set; }

    public Dictionary<GridLine, GridLineState> GridLinesStates { get; private set; }
  }
}
