/*
 * Gives four shininess levels for a material, from none to high.
 */
namespace Tekla.ModelSharingFoundation.GeometricModel
{
  public enum MaterialShininess
  {
    None,
    Low,
    Medium,
    High
  }
}
