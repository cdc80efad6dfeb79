/*
 * Tests the measurement graphics factory, created by reflection from its concrete type name in the
 * assembly of IMeasurementGraphicsFactory. Two corner points give a distance and a committed
 * graphic labelled in the chosen unit. An edge paired with a point measures from the point's
 * projection onto the edge's line, and a final graphic is refused when the end is a mouse point.
 */
using System;
using System.Linq;
using Tekla.BIM.Quantities;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.MeasurementGraphics;
using Xunit;

namespace Tekla.Reviewer.Services.Tests
{
  public class MeasurementTests
  {
    /// <summary>
    /// GetType returns null for an unknown name and CreateInstance then throws, which fails the
    /// static initialisation of the class.
    /// </summary>
    private static readonly IMeasurementGraphicsFactory Factory = (IMeasurementGraphicsFactory)Activator.CreateInstance(
      typeof(IMeasurementGraphicsFactory).Assembly.GetType("Tekla.Reviewer.MeasurementGraphics.MeasurementGraphicsFactory"));

    /// <summary>
    /// Builds a point pick; the point type is a corner point unless another is given.
    /// </summary>
    private static PickResult Point(double x, double y, double z, PickResultPointType type = PickResultPointType.CornerPoint)
    {
      return new PickResult { Type = PickResultTypes.Point, Point = new Vector3(x, y, z), PointType = type };
    }

    [Fact]
    public void DistanceBetweenTwoPickedPoints()
    {
      Vector3 start, end;
      Assert.True(Factory.GetMeasurementPoints(Point(0, 0, 0), Point(3000, 4000, 0), out start, out end));
      // The points form a 3-4-5 triangle scaled by 1000, so the distance is 5000.
      Assert.Equal(5000, (end - start).Length, 6);

      // With meters and the format "0.000", the 5000 distance is labelled 5.000, so model
      // coordinates are read as millimetres.
      var graphics = (MarkupEntityMultiMaterial)Factory.CreateGraphics(Point(0, 0, 0), Point(3000, 4000, 0), MeasurementGraphicsState.Committed, LengthUnit.Meter, "0.000");
      PositionVector position; Vector2 offset; string text;
      Assert.True(graphics.GetMarkupText(graphics.MarkupTextsIdCollection.Single(), out position, out offset, out text));
      Assert.StartsWith("5.000", text);
      Assert.NotEmpty(graphics.Segments3IdCollection);
    }

    [Fact]
    public void EdgeToMousePointIsNotMeasuredAndFacesOnlyStartFromFaces()
    {
      var edge = new PickResult { Type = PickResultTypes.LineSegment, LineSegment = new Segment3(new Vector3(0, 0, 0), new Vector3(1000, 0, 0)) };
      Vector3 start, end;

      Assert.True(Factory.GetMeasurementPoints(edge, Point(2000, 500, 0), out start, out end));
      // The point (2000, 500, 0) projects onto the edge's line at (2000, 0, 0), beyond the
      // segment's end at 1000, so the start lies on the line and is not clamped to the segment.
      Assert.Equal(new Vector3(2000, 0, 0), start);
      // When the end is a mouse point, CreateGraphics returns null and nothing is drawn.
      Assert.Null(Factory.CreateGraphics(edge, Point(2000, 500, 0, PickResultPointType.MousePoint), MeasurementGraphicsState.Final, LengthUnit.Millimeter));
      // HasFlag with the combined value is true only when all three flags are set.
      Assert.True(Factory.SupportedStartPickTypes.HasFlag(PickTypes.Faces | PickTypes.Edges | PickTypes.GeometryPoints));
      Assert.False(Factory.SupportedStartPickTypes.HasFlag(PickTypes.MousePoint));
    }
  }
}
