/*
 * Holds the grid plane, its grid lines and a world position for a grid hit test; all three are set
 * once in the constructor and can't be changed from outside the class.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public class GridHitTestContext
    {
        public GridHitTestContext(GridPlane gridPlane, IEnumerable<GridLine> gridLines, Vector3 closestPointTo)
        {
            this.GridPlane = gridPlane;
            this.GridLines = gridLines;
            // Position stores the constructor's closestPointTo argument.
            this.Position = closestPointTo;
        }

        public GridPlane GridPlane { get; private set; }

        public IEnumerable<GridLine> GridLines { get; private set; }

        public Vector3 Position { get; private set; }
    }
}
