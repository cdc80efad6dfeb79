/*
 * Maps a viewpoint file for XmlSerializer: components, at most one orthogonal and one perspective
 * camera, markup lines and clipping planes. All of them are built from Point and Direction triples
 * that are written as X, Y and Z child elements.
 */
using System.Xml.Serialization;

namespace Tekla.Bcf
{
  /// <summary>The viewpoint.bcfv file of one topic (BCF 1.0 visualization schema).</summary>
  [XmlRoot("VisualizationInfo", Namespace = "")]
  public class VisualizationInfo
  {
    /// <summary>
    /// The lists sit inside wrapper elements; a missing wrapper leaves the array null.
    /// </summary>
    [XmlArray("Components"), XmlArrayItem("Component")]
    public Component[] Components { get; set; }

    /// <summary>
    /// Either camera may be absent, and then it stays null.
    /// </summary>
    public OrthogonalCamera OrthogonalCamera { get; set; }

    public PerspectiveCamera PerspectiveCamera { get; set; }

    [XmlArray("Lines"), XmlArrayItem("Line")]
    public Line[] Lines { get; set; }

    [XmlArray("ClippingPlanes"), XmlArrayItem("ClippingPlane")]
    public ClippingPlane[] ClippingPlanes { get; set; }
  }

  public class Component
  {
    /// <summary>
    /// The IFC GUID is written as an attribute, while the other two properties are child elements.
    /// </summary>
    [XmlAttribute]
    public string IfcGuid { get; set; }

    public string OriginatingSystem { get; set; }

    public string AuthoringToolId { get; set; }
  }

  public class OrthogonalCamera
  {
    public Point CameraViewPoint { get; set; }
    public Direction CameraDirection { get; set; }
    public Direction CameraUpVector { get; set; }
    public double ViewToWorldScale { get; set; }
  }

  public class PerspectiveCamera
  {
    public Point CameraViewPoint { get; set; }
    public Direction CameraDirection { get; set; }
    public Direction CameraUpVector { get; set; }
    public double FieldOfView { get; set; }
  }

  public class Line
  {
    public Point StartPoint { get; set; }
    public Point EndPoint { get; set; }
  }

  public class ClippingPlane
  {
    public Point Location { get; set; }
    public Direction Direction { get; set; }
  }

  public class Point
  {
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
  }

  public class Direction
  {
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
  }
}
