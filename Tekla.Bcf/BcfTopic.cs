using System.Drawing;

namespace Tekla.Bcf
{
  /// <summary>One topic folder of a BCF file: markup, viewpoint and snapshot.</summary>
  public class BcfTopic
  {
    public BcfTopic(Markup markup, VisualizationInfo visualizationInfo, Bitmap snapshot)
    {
      Markup = markup;
      VisualizationInfo = visualizationInfo;
      Snapshot = snapshot;
    }

    public Markup Markup { get; set; }

    public VisualizationInfo VisualizationInfo { get; set; }

    public Bitmap Snapshot { get; set; }
  }
}
