/*
 * Empty abstract base for the grid line kinds that GridPlane holds.
 */
namespace Tekla.ModelSharingFoundation.Data
{
    public abstract class GridLine
    {

    }
}
