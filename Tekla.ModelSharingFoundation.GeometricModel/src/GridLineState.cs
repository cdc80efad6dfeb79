/*
 * Lists three states for a grid line: normal, highlighted or selected.
 */
namespace Tekla.ModelSharingFoundation.GeometricModel
{
  public enum GridLineState
  {
    Normal,
    Highlighted,
    Selected
  }
}
