namespace Tekla.ModelSharingFoundation.Data
{
  /// <summary>
  /// Id type for all reference objects.
  /// </summary>
  public enum ReferenceObjectId
  {
    /// <summary>
    /// Invalid id.
    /// </summary>
    Invalid = 0
  }

}
