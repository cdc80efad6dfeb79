using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.Services.ConstrainCheckers.GeometryClash
{
  /// <summary>
  /// Issue details of a clash found between two objects.
  /// </summary>
  public class ClashDetails : IssueDetails
  {
    public Clash Clash { get; set; }
  }
}
