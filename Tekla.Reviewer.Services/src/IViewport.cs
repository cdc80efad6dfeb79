namespace Tekla.Reviewer.Services
{
  /// <summary>
  /// A 3D view that shows the project's models.
  /// </summary>
  public interface IViewport
  {
  }
}
