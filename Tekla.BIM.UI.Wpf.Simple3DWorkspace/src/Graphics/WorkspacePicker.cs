using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.Wpf;
using System.Collections;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
  /// <summary>
  /// The workspace-based picker implementation.
  /// </summary>
  internal sealed class WorkspacePicker : IPicker
  {
    #region Attributes

    /// <summary>
    /// The view to pick from.
    /// </summary>
    private readonly View view;

    /// <summary>
    /// The viewport to pick from.
    /// </summary>
    private readonly IViewportProperties viewportProperties;

    /// <summary>
    /// The camera to pick from.
    /// </summary>
    private readonly ICamera camera;

    /// <summary>
    /// The symbol to show at faces.
    /// </summary>
    private readonly int facePointSymbol;

    /// <summary>
    /// The symbol to show at corners.
    /// </summary>
    private readonly int cornerPointSymbol;

    /// <summary>
    /// The symbol to show at edges.
    /// </summary>
    private readonly int edgePointSymbol;

    /// <summary>
    /// The symbol to show at the starts of edges.
    /// </summary>
    private readonly int edgeStartPointSymbol;

    /// <summary>
    /// The symbol to show at the ends of edges.
    /// </summary>
    private readonly int edgeEndPointSymbol;

    /// <summary>
    /// The symbol to show at the middle of edges.
    /// </summary>
    private readonly int edgeMiddlePointSymbol;

    /// <summary>
    /// The set of visible symbols.
    /// </summary>
    private readonly HashSet<int> visibleSymbols = new HashSet<int>();

    /// <summary>
    /// The set of visible markup.
    /// </summary>
    private readonly HashSet<MarkupEntity> visibleMarkups = new HashSet<MarkupEntity>();

    /// <summary>
    /// What is currently picked.
    /// </summary>
    private PickTypes pick;

    /// <summary>
    /// The current hit test results.
    /// </summary>
    private HitTestResults hitTestResults;

    /// <summary>
    /// The pick callback.
    /// </summary>
    private Action<PickResult> pickCallback;

    /// <summary>
    /// The snap preview callback.
    /// </summary>
    private Func<PickResult, bool> previewSnapResult;

    /// <summary>
    /// The pick preview callback.
    /// </summary>
    private Func<PickResult, bool> previewPickResult;

    /// <summary>
    /// The workspace.
    /// </summary>
    private readonly Workspace workspace;

    /// <summary>
    /// Indicates whether previewing is in progress.
    /// </summary>
    private bool isPreviewing;

    /// <summary>
    /// The mouse position for the previewing parameters.
    /// </summary>
    private Vector2 previewParameterMousePosition;

    /// <summary>
    /// The view size for the previewing parameters.
    /// </summary>
    private Vector2 previewParameterViewSize;

    #endregion

    #region Construction

    /// <summary>
    /// Creates a new instance of this type.
    /// </summary>
    /// <param name="view">The underlying view.</param>
    /// <param name="viewportProperties">The underlying viewport.</param>
    /// <param name="camera">The camera to use.</param>
    /// <param name="workspace">The workspace.</param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="view"/>, <paramref name="viewportProperties"/> or <paramref name="camera"/> is <see langword="null"/>.
    /// </exception>
    public WorkspacePicker(View view, IViewportProperties viewportProperties, WorkspaceCamera camera, Workspace workspace)
    {
      if (view == null)
      {
        throw new ArgumentNullException("view");
      }

      if (viewportProperties == null)
      {
        throw new ArgumentNullException("viewport");
      }

      if (camera == null)
      {
        throw new ArgumentNullException("camera");
      }

      this.view = view;
      this.viewportProperties = viewportProperties;
      this.camera = camera;
      this.workspace = workspace;

      // All six kinds get their own template id even though they share one bitmap, so each marker
      // kind can be deleted and placed on its own.
      facePointSymbol = CreateSymbolTemplate(view, Resources.TolerationMark);
      cornerPointSymbol = CreateSymbolTemplate(view, Resources.TolerationMark);
      edgePointSymbol = CreateSymbolTemplate(view, Resources.TolerationMark);
      edgeStartPointSymbol = CreateSymbolTemplate(view, Resources.TolerationMark);
      edgeEndPointSymbol = CreateSymbolTemplate(view, Resources.TolerationMark);
      edgeMiddlePointSymbol = CreateSymbolTemplate(view, Resources.TolerationMark);

      // The default tolerance is passed to the reinforcement, reference-object and grid hit tests.
      // It is not used for the fixed 16 ray distance in PickObjects.
      SnapTolerance = 16;
    }

    #endregion

    #region IPicker members

    /// <inheritdoc/>
    public void Pick(
        PickTypes pickTypes,
        Action<PickResult> callback,
        Func<PickResult, bool> previewSnapResult = null,
        Func<PickResult, bool> previewPickResult = null)
    {
      if (pickTypes == PickTypes.None)
      {
        throw new ArgumentException("Invalid pick type.", "pickTypes");
      }

      if (callback == null)
      {
        throw new ArgumentNullException("callback");
      }

      // Any pick already in progress is ended first, so its caller always gets its callback, with
      // an empty PickResult, before the new pick replaces it.
      Cancel();

      pick = pickTypes;
      pickCallback = callback;
      this.previewSnapResult = previewSnapResult;
      this.previewPickResult = previewPickResult;

      hitTestResults = null;
    }

    /// <inheritdoc/>
    public void Accept()
    {
      // With no hits, or when a preview filter rejects the result, nothing happens and the pick
      // stays active.
      if (IsPicking && hitTestResults != null && hitTestResults.Count > 0)
      {
        PickResult currentResult = this.PickResult;
        if (currentResult != null)
        {
          // The callback is copied before Reset clears it. Calling it after Reset lets the
          // callback start a new Pick without that Pick being wiped.
          Action<PickResult> callback = pickCallback;
          Reset();
          callback(currentResult);
        }
      }
    }

    /// <inheritdoc/>
    public void Cancel()
    {
      if (IsPicking)
      {
        Action<PickResult> callback = pickCallback;
        Reset();
        callback(new PickResult());
      }
    }

    /// <inheritdoc/>
    public void SnapToNextResult()
    {
      if (IsPicking && hitTestResults != null)
      {
        // The loop runs at most Count times, so when no result passes the snap filter, cycling
        // stops after one full round and the drawn marker is left unchanged.
        for (int i = 0; i < hitTestResults.Count; i++)
        {
          hitTestResults.Cycle();

          PickResult result = this.SnapResult;
          if (result != null)
          {
            Draw(result);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Recalculates the preview of the picker.
    /// </summary>
    internal void Animate()
    {
      // Update only records the cursor; the hit test runs here, once per animation frame. Many
      // mouse moves between frames therefore cost a single hit test. The flag is cleared first so
      // the same parameters are not tested twice.
      if (isPreviewing)
      {
        isPreviewing = false;
        hitTestResults = PickObjects(previewParameterMousePosition, previewParameterViewSize);
        Draw(SnapResult);
      }
    }

    /// <inheritdoc/>
    public void Update(Vector2 mousePosition, Vector2 viewSize)
    {
      // When no pick is active the parameters are stored but no preview is scheduled.
      isPreviewing = IsPicking;
      previewParameterMousePosition = mousePosition;
      previewParameterViewSize = viewSize;

      if (isPreviewing)
      {
        workspace.Manipulator.Animate();
      }
    }

    #endregion

    #region IPicker properties

    /// <inheritdoc/>
    public bool IsPicking
    {
      get { return pick != PickTypes.None && pickCallback != null; }
    }

    /// <inheritdoc/>
    public double SnapTolerance
    {
      get;
      set;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Gets the current pick result.
    /// </summary>
    private PickResult Current
    {
      get
      {
        if (hitTestResults == null)
        {
          return null;
        }

        return hitTestResults.ToPickResult();
      }
    }

    /// <summary>
    /// Gets the current snap result.
    /// </summary>
    private PickResult SnapResult
    {
      get
      {
        PickResult result = Current;
        if (result != null)
        {
          if (previewSnapResult == null ||
              previewSnapResult(result))
          {
            return result;
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Gets the current pick result.
    /// </summary>
    private PickResult PickResult
    {
      get
      {
        // The pick filter only ever sees results that already passed the snap filter.
        PickResult result = SnapResult;
        if (result != null)
        {
          if (previewPickResult == null ||
              previewPickResult(result))
          {
            return result;
          }
        }

        return null;
      }
    }

    /// <summary>
    /// Picks objects in the internal model.
    /// </summary>
    /// <param name="mousePosition">The mouse position.</param>
    /// <param name="viewSize">The size of the viewport.</param>
    /// <returns>The hit test results.</returns>
    public HitTestResults PickObjects(Vector2 mousePosition, Vector2 viewSize)
    {
      Ray3 worldRay = camera.ViewToWorld(mousePosition, viewSize);

      // The far end of the ray is the point at parameter 1000 along it.
      Vector3 rayEnd = worldRay.GetPointAt(1000);

      IEnumerable<RebarGeometry> rebarGraphics = view.PickReinforcingObjects(camera, mousePosition, viewSize, SnapTolerance);
      ReferenceObjectHitTestContext referenceGraphics = view.HitTestReferenceObject(camera, mousePosition, viewSize, SnapTolerance);
      GeometryPoint partGraphics = view.PickGeometry(camera, mousePosition, viewSize);
      GridHitTestContext gridGraphics = view.PickGridLines(camera, mousePosition, viewSize, SnapTolerance);

      // A 10 by 10 box around the cursor, e.g. cursor (200, 120) gives (195, 115) to (205, 125).
      // Its clip planes limit the corner and edge search.
      Vector2 lpos = mousePosition - new Vector2(5, 5);
      Vector2 lpos2 = mousePosition + new Vector2(5, 5);

      IClipPlane[] planes = camera.GetClipPlanes(lpos, lpos2, viewSize);

      Clipper clipper = new Clipper(
         from c in planes
         select c.Plane);

      HitTestResults partHitTestResults = new HitTestResults(pick, worldRay, rayEnd, rebarGraphics, clipper);

      // A corner takes precedence over an edge point.
      Vector3? nearestPoint = partHitTestResults.CornerPoint != null
                                  ? partHitTestResults.CornerPoint
                                  : partHitTestResults.EdgePoint;

      double partRayDistance = nearestPoint != null
                                   ? nearestPoint.Value.DistanceTo(camera.Location)
                                   : double.MaxValue;


      if (nearestPoint != null)
      {
        // A corner or edge point farther than 16 from the ray does not count as a hit.
        if (worldRay.DistanceTo(nearestPoint.Value) > 16)
        {
          partRayDistance = double.MaxValue;
        }
      }

      // An arc point is only considered when no corner or edge point survived.
      if (partRayDistance.Equals(double.MaxValue))
      {
        if (partHitTestResults.ArcPoint != null)
        {
          if (worldRay.DistanceTo(partHitTestResults.ArcPoint.Value) < 16)
          {
            partRayDistance = partHitTestResults.ArcPoint.Value.DistanceTo(camera.Location);
          }
          else
          {
            partRayDistance = double.MaxValue;
          }
        }
      }


      // The face distance is measured from the reference-object hit position, and only when both
      // the geometry pick and the reference hit found something.
      double partGraphicsDistance = (partGraphics != null && referenceGraphics.ReferenceObject != null)
                                        ? new Vector3(referenceGraphics.Position.X, referenceGraphics.Position.Y, referenceGraphics.Position.Z).DistanceTo(camera.Location)
                                        : double.MaxValue;
      double gridLineDistance = gridGraphics != null
                                    ? gridGraphics.Position.DistanceTo(camera.Location)
                                    : double.MaxValue;

      // The face hit wins only when it is strictly nearer than both the grid hit and the
      // corner/edge/arc hit.
      if (partGraphicsDistance < gridLineDistance && partGraphicsDistance < partRayDistance)
      {
        // When transparency is strictly between 0.5 and 1 and a corner, edge or arc was hit, the
        // face is skipped and the edge test below decides instead.
        if (!((partRayDistance < double.MaxValue) && (workspace.TransparencyLevel > 0.5) && (workspace.TransparencyLevel < 1)))
        {
          if ((partGraphics == null) || (partGraphics.Normal == null))
          {
            // Without a face normal, the previous results are returned, so the current snap stays
            // as it was.
            return hitTestResults;
          }

          Plane3 plane = new Plane3(partGraphics.Normal.Value, partGraphics.Point);
          return new HitTestResults(pick, plane, partGraphics.Point, rayEnd, view.HitTestReferenceObject(camera, mousePosition, viewSize, SnapTolerance));
        }
      }

      if (partRayDistance < gridLineDistance && partRayDistance < double.MaxValue)
      {
        if (partHitTestResults.Count > 0)
        {
          return partHitTestResults;
        }
      }

      // A grid distance below MaxValue implies that gridGraphics is not null.
      if (gridLineDistance < double.MaxValue && gridGraphics.GridLines.Any())
      {
        return new HitTestResults(pick, worldRay, gridGraphics);
      }

      // When nothing was hit, the previous results are kept rather than cleared.
      return hitTestResults;
    }

    #endregion

    #region Private helpers

    /// <summary>
    /// Resets the picker.
    /// </summary>
    private void Reset()
    {
      pick = PickTypes.None;
      pickCallback = null;
      previewSnapResult = null;
      previewPickResult = null;

      hitTestResults = null;
      isPreviewing = false;
      // Drawing null only removes the markers that are shown.
      Draw(null);
    }

    /// <summary>
    /// Creates a symbol template.
    /// </summary>
    /// <param name="view">The view to create the template inside.</param>
    /// <param name="bitmap">The texture to use.</param>
    /// <returns>The identifier of the template.</returns>
    private int CreateSymbolTemplate(View view, Bitmap bitmap)
    {
      return view.SymbolLibrary2D.CreateTexturedTemplate(bitmap, Vector2.Zero);
    }

    /// <summary>
    /// Adds a symbol at the specified position.
    /// </summary>
    /// <param name="template">The identifier of the template to create a symbol instance from.</param>
    /// <param name="position">The position.</param>
    private void AddSymbol(int template, Vector3 position)
    {
      int instance = view.SymbolLibrary2D.CreateSymbolInstance(template);
      if (visibleSymbols.Add(instance))
      {
        // The position is scaled down by 1000 for the symbol library, e.g. 2500 becomes 2.5.
        view.SymbolLibrary2D.SetPosition(instance, position / 1000);
      }
    }

    /// <summary>
    /// Adds a markup.
    /// </summary>
    /// <param name="segments">The 3D segments to draw.</param>
    private void AddMarkup(IEnumerable<Segment3> segments)
    {
      // Create a markup with the graphics
      MarkupEntityMultiMaterial markup = new MarkupEntityMultiMaterial(null);
      markup.AddSegments3(segments);

      if (visibleMarkups.Add(markup))
      {
        var markupsList = new List<MarkupEntity>();

        markupsList.Add(markup);

        // The view is not refreshed here.
        view.AttachMarkupEntities(PresentationStyles.Annotation, markupsList, recalculateBoundingBox: false);
      }
    }
    /// <summary>
    /// Adds a markup on top of everything else.
    /// </summary>
    /// <param name="segments">The 3D segments to draw.</param>
    private void AddMarkupOnTop(IEnumerable<Segment3> segments)
    {

      MarkupEntityMultiMaterial markup = new MarkupEntityMultiMaterial(null);

      PositionVector position;

      // The segments become view offsets anchored at one world position, so the outline is drawn
      // in screen space.
      IEnumerable<Segment2> convertedSegments = ConvertSegmentsToScreen(segments, out position);

      int convertedInt = markup.AddSegments2(position, convertedSegments);


      // Nothing is attached when no segment could be projected into the view.
      if ((convertedInt > 0) && (visibleMarkups.Add(markup)))
      {
        var markupsList = new List<MarkupEntity>();

        markupsList.Add(markup);

        view.AttachMarkupEntities(PresentationStyles.Annotation, markupsList, recalculateBoundingBox: false);
      }
    }

    /// <summary>
    /// Converts 3D segments to view coordinates relative to the first visible point, with the Y axis flipped.
    /// </summary>
    /// <param name="segments">The 3D segments to convert.</param>
    /// <param name="position">The world position of the reference point.</param>
    /// <returns>The converted 2D segments.</returns>
    private IEnumerable<Segment2> ConvertSegmentsToScreen(IEnumerable<Segment3> segments, out PositionVector position)
    {
      List<Segment2> tempList = new List<Segment2>();
      Vector2 calculatedPoint = new Vector2();
      bool firstPoint = false;
      position = new PositionVector();

      foreach (Segment3 segment3 in segments)
      {
        Segment3 projectionSegment = segment3;

        // A segment that cannot be projected returns null and is skipped. The out value receives
        // the 3D segment matching the projection.
        Segment2? segment2 = camera.WorldToView(segment3, viewportProperties.ViewSize, out projectionSegment);

        if (segment2 != null)
        {
          if (!firstPoint)
          {
            // The anchor is the first projected segment's positive end when it is below the view
            // size on both axes; otherwise its negative end is used. Only the upper bounds are
            // checked.
            if (segment2.Value.PositiveEnd.X < viewportProperties.ViewSize.X && segment2.Value.PositiveEnd.Y < viewportProperties.ViewSize.Y)
            {
              calculatedPoint = segment2.Value.PositiveEnd;
              position = new PositionVector(projectionSegment.PositiveEnd);
            }
            else
            {
              calculatedPoint = segment2.Value.NegativeEnd;
              position = new PositionVector(projectionSegment.NegativeEnd);
            }

            firstPoint = true;
          }

          // Points are made relative to the anchor and Y is negated. For example, anchor (100, 50)
          // and point (110, 40) give (10, 10).
          Vector2 calculatedPointStart = segment2.Value.NegativeEnd - calculatedPoint;
          Vector2 calculatedPointEnd = segment2.Value.PositiveEnd - calculatedPoint;

          calculatedPointStart.Y *= -1;
          calculatedPointEnd.Y *= -1;

          Segment2 tempSegment = new Segment2(calculatedPointStart, calculatedPointEnd);

          tempList.Add(tempSegment);
        }
        
      }


      return tempList;
    }

    /// <summary>
    /// Draws a graphics result.
    /// </summary>
    /// <param name="graphics">The graphics object.</param>
    private void Draw(PickResult graphics)
    {
      // Delete displayed symbols
      foreach (int instance in visibleSymbols)
      {
        view.SymbolLibrary2D.DeleteSymbol(instance);
      }
      visibleSymbols.Clear();

      // Delete markup displayed.
      view.DetachMarkupEntities(visibleMarkups, recalculateBoundingBox: false);
      visibleMarkups.Clear();

      if (graphics != null)
      {
        switch (graphics.PointType)
        {
          case PickResultPointType.CornerPoint:
            AddSymbol(cornerPointSymbol, graphics.Point.Value);
            break;
          case PickResultPointType.EdgePoint:
            AddSymbol(edgePointSymbol, graphics.Point.Value);
            break;
          case PickResultPointType.EdgeMiddlePoint:
            AddSymbol(edgeMiddlePointSymbol, graphics.Point.Value);
            break;
        }

        // An edge gets symbols at both ends plus a screen-space line through it.
        if (graphics.LineSegmentType == PickResultLineSegmentType.Edge)
        {
          AddSymbol(edgeStartPointSymbol, graphics.LineSegment.Value.NegativeEnd);
          AddSymbol(edgeEndPointSymbol, graphics.LineSegment.Value.PositiveEnd);

          AddMarkupOnTop(new[] { graphics.LineSegment.Value });
        }

        if (graphics.Arc != null)
        {
          AddSymbol(edgeStartPointSymbol, graphics.Arc.Value.StartPoint);
          AddSymbol(edgeEndPointSymbol, graphics.Arc.Value.EndPoint);

          AddMarkupOnTop(GetSegments(graphics.Arc.Value));
        }

        // A face hit with a face plane gets a square outline 20 pixels in size; any other face
        // point gets a plain symbol.
        if (graphics.PointType == PickResultPointType.FacePoint)
        {
          if (graphics.PlaneType == PickResultPlaneType.Face)
          {
            AddMarkup(CreatePlaneSymbol(graphics.Point.Value, graphics.Plane.Value.Normal, 20));
          }
          else
          {
            AddSymbol(facePointSymbol, graphics.Point.Value);
          }
        }
      }
    }

    /// <summary>
    /// Gets linearized segments of an arc.
    /// </summary>
    /// <param name="arc">The arc.</param>
    /// <returns>The list of segments.</returns>
    private static IEnumerable<Segment3> GetSegments(Arc3 arc)
    {
      List<Segment3> tempList = new List<Segment3>();

      // The arc is split into 10 equal-angle pieces, e.g. a 90 degree arc gives 9 degree steps.
      // Each piece runs from the later angle back to the earlier one.
      Angle angleStep = arc.DeltaAngle / 10;

      for (int i = 0; i < 10; i++)
      {
        tempList.Add(new Segment3(arc.Circle.GetEdgePoint(arc.StartAngle + (i + 1) * angleStep), arc.Circle.GetEdgePoint(arc.StartAngle + (i) * angleStep)));
      }

      return tempList;
    }

    /// <summary>
    /// Creates a plane symbol at the specified location.
    /// </summary>
    /// <param name="point">The point.</param>
    /// <param name="normal">The normal.</param>
    /// <param name="symbolSize">The size of the symbol (in pixels).</param>
    /// <returns>The 3D segments used to create the plane symbol.</returns>
    private IEnumerable<Segment3> CreatePlaneSymbol(Vector3 point, UnitVector3 normal, double symbolSize)
    {
      // Pixels become world units via the scale at the point, e.g. 20 pixels at scale 0.5 gives
      // 10.
      symbolSize *= camera.GetWorldScale(point, viewportProperties.ViewSize);

      // Both vectors are perpendicular to the normal. If the normal is parallel to Y the cross
      // product is zero, so Z is used instead.
      Vector3 orthogonal1 = normal.Cross(Vector3.UnitY);
      Vector3 orthogonal2 = normal.Cross(orthogonal1);
      // In case normal and unit y-axis are linearly dependent.
      if (orthogonal2.Equals(Vector3.Zero))
      {
        orthogonal1 = normal.Cross(Vector3.UnitZ);
        orthogonal2 = normal.Cross(orthogonal1);
      }

      orthogonal2 *= symbolSize;
      orthogonal1 *= symbolSize;

      // The four sides of a square outline around the point, spanning plus and minus each scaled
      // vector.
      return new[]
         {
            new Segment3(
               point - orthogonal2 - orthogonal1, point + orthogonal2 - orthogonal1),
            new Segment3(
               point - orthogonal2 + orthogonal1, point + orthogonal2 + orthogonal1),
            new Segment3(
               point - orthogonal2 - orthogonal1, point - orthogonal2 + orthogonal1),
            new Segment3(
               point + orthogonal2 - orthogonal1, point + orthogonal2 + orthogonal1)
         };
    }


    #endregion

  }
}
