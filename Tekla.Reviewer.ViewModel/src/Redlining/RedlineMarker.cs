/*
 * Drives freehand redline drawing in a viewport through the interactor's custom-markup callbacks.
 * Before a drawing plane is fixed, cursor inquiries pick geometry under the mouse and show a plane
 * highlight at the pick. In orthographic views they also hatch the screen region where the plane
 * cannot be drawn on. The first press that hits geometry fixes Position and the plane from the
 * pick normal; after that, each mouse move casts a ray onto that plane and appends a segment once
 * both screen and world movement exceed a tolerance. OnEnd clears Position and removes the
 * temporary graphics, and listeners follow progress through the Action properties.
 */
namespace Tekla.Reviewer.ViewModel.Redlining
{
  using Services;
  using Services.MeasurementGraphics;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Tekla.Common.Geometry;
  using Tekla.ModelSharingFoundation.Data;
  using Tekla.ModelSharingFoundation.Interactor;

  public class RedlineMarker : ICommandCustomMarkupEvents
  {
    /// <summary>
    /// Outcome of GetPick, telling OnInquireCursor whether to drop the temporary graphics, rebuild
    /// them, or only test the cursor against the fixed plane.
    /// </summary>
    private enum ResultAction
    {
      Remove = 0,
      ReDraw = 1,
      SetCursor = 2
    }

    /// <summary>
    /// Used twice in OnMarking: as the minimum screen move and as the minimum world distance
    /// between successive plane intersections.
    /// </summary>
    private const double Tolerance = 3;

    private readonly ITemporaryGraphics _tempGraphics;

    private MarkupEntityMultiMaterial _tempDrawableAreaGraphics;
    private MarkupEntityMultiMaterial _tempCursorGraphics;
    /// <summary>
    /// Snapshot from the previous cursor inquiry; a change in camera or view size forces a redraw.
    /// </summary>
    private ViewportCamera _lastCamera;
    private Vector2 _lastViewSize;
    private Vector3 _lastPickPosition;
    private UnitVector3 _lastPickedNormal;
    private Plane3 _lastPickedPlane;
    /// <summary>
    /// Segments of the current stroke in world coordinates, cleared on each press and exposed
    /// directly through Segments, so listeners read the live list.
    /// </summary>
    private readonly List<Segment3> _segments = new List<Segment3>();
    /// <summary>
    /// Clone of the camera taken at press time, passed to the Marking and MarkingEnded listeners.
    /// </summary>
    private ViewportCamera _markingCamera;

    /// <summary>
    /// End of the last added segment; null when the press ray missed the plane, which keeps
    /// OnMarking from adding anything for that stroke.
    /// </summary>
    private Vector3? _prevIntersection;
    private Vector2 _prevMousePos;

    public RedlineMarker(ITemporaryGraphics tempGraphics)
    {
      _tempGraphics = tempGraphics;
    }

    // events
    public Action MarkingInitialized { get; set; }
    public Action MarkingStarted { get; set; }
    public Action<ViewportCamera> Marking { get; set; }
    public Action<ViewportCamera> MarkingEnded { get; set; }
    public Action MarkingFinished { get; set; }

    public ICollection<Segment3> Segments { get { return _segments; } }
    /// <summary>
    /// Reports a default plane until Position is set, then the plane fixed at the first successful
    /// press.
    /// </summary>
    public Plane3 DrawingPlane { get { return Position == null ? new Plane3() : _lastPickedPlane; } }

    /// <summary>
    /// Set by the first press that hits geometry and kept until OnEnd or OnStart, so later strokes
    /// reuse the same plane.
    /// </summary>
    public PositionVector? Position { get; private set; }

    public void OnStart()
    {
      // Clearing Position and the camera snapshot makes the next cursor inquiry pick afresh and
      // redraw.
      Position = null;
      _lastCamera = null;
      _tempDrawableAreaGraphics = null;
      if (MarkingInitialized != null)
      {
        MarkingInitialized.Invoke();
      }
    }

    /// <summary>
    /// Without a fixed position it picks under the mouse on every call: a miss or missing normal
    /// gives Remove, a hit caches the pick and gives ReDraw. With a fixed position it ignores the
    /// mouse and reuses the cached pick. It then gives ReDraw when the camera, view size or plane
    /// changed or no drawable-area graphics exist, and SetCursor otherwise.
    /// </summary>
    private ResultAction GetPick(IInteractorCamera interactorCamera, Vector2 mousePosition, Vector2 viewSize, out Vector3 pickPosition, out UnitVector3 pickNormal)
    {
      UnitVector3? normal;
      if (Position == null)
      {
        if (!interactorCamera.GeometryPickWithNormal(mousePosition, viewSize, out pickPosition, out normal) || normal == null)
        {
          // Dummy out values; on Remove the caller only clears graphics.
          pickPosition = new Vector3();
          pickNormal = new UnitVector3();
          return ResultAction.Remove;
        }

        _lastPickPosition = pickPosition;
        _lastPickedNormal = normal.Value;

        pickNormal = normal.Value;
        return ResultAction.ReDraw;
      }

      pickPosition = _lastPickPosition;
      pickNormal = _lastPickedNormal;

      // Compared with the snapshot from the last redraw; a clone is cached so later movement of
      // the same camera object still counts as a change.
      var viewportCamera = interactorCamera as ViewportCamera;
      if (!viewportCamera.Equals(_lastCamera) ||
        !viewSize.Equals(_lastViewSize))
      {
        _lastCamera = viewportCamera.Clone();
        _lastViewSize = viewSize;
        return ResultAction.ReDraw;
      }

      var pickedPlane = new Plane3(pickNormal, pickPosition);

      // The null check keeps returning ReDraw while no drawable-area graphics exist, e.g. in
      // perspective views where VisualizeDrawableArea is never reached.
      if (!_lastPickedPlane.Equals(pickedPlane) || _tempDrawableAreaGraphics == null)
      {
        _lastPickedPlane = pickedPlane;
        return ResultAction.ReDraw;
      }

      return ResultAction.SetCursor;
    }

    /// <summary>
    /// Returns whether marking may start at the cursor: false when nothing is picked, or when an
    /// orthographic mouse ray misses the fixed plane; true otherwise.
    /// </summary>
    public bool OnInquireCursor(IInteractorCamera interactorCamera, Vector2 mousePosition, Vector2 viewSize)
    {
      Vector3 pickPosition;
      UnitVector3 pickNormal;

      switch (GetPick(interactorCamera, mousePosition, viewSize, out pickPosition, out pickNormal))
      {
        case ResultAction.Remove:
          ClearDrawbleAreaGraphics();
          ClearCursorGraphics();
          return false;

        case ResultAction.ReDraw:
          // The plane highlight follows the mouse only until a position is fixed.
          if (Position == null)
          {
            VisualizeCursor(interactorCamera, viewSize, pickPosition, pickNormal);
          }

          // Drawable-area hatching is built only for orthographic projection.
          if (interactorCamera.ProjectionType != ProjectionType.Orthographic)
          {
            return true;
          }

          return VisualizeDrawableArea(interactorCamera, viewSize, pickPosition, pickNormal);

        case ResultAction.SetCursor:
          if (interactorCamera.ProjectionType == ProjectionType.Orthographic)
          {
            // When the mouse ray does not meet the fixed plane, the cursor is refused.
            var intersection = CalculateMousePlaneIntersection(interactorCamera, mousePosition, viewSize, _lastPickedPlane);
            if (intersection != null)
            {
              return true;
            }
            
            return false;
          }
          return true;

        default:
          return true;
      }
    }

    /// <summary>
    /// Each press starts a new stroke by clearing the segments. Without a fixed position the press
    /// must hit geometry with a normal, which fixes Position and the plane and removes the plane
    /// highlight. On a miss it returns without raising MarkingStarted.
    /// </summary>
    public void OnMarkingStart(IInteractorCamera interactorCamera, Vector2 mousePosition, Vector2 viewSize)
    {
      _prevMousePos = mousePosition;
      _segments.Clear();

      _markingCamera = (interactorCamera as ViewportCamera).Clone();

      if (Position == null)
      {
        Vector3 pickPosition;
        UnitVector3? normal;
        if (interactorCamera.GeometryPickWithNormal(mousePosition, viewSize, out pickPosition, out normal) && normal != null)
        {
          _lastPickPosition = pickPosition;
          _lastPickedNormal = normal.Value;

          _lastPickedPlane = new Plane3(normal.Value, pickPosition);

          Position = new PositionVector(pickPosition);

          ClearCursorGraphics();
        }
        else
        {
          return;
        }
      }

      // Start point of the first segment; null if the ray misses the plane.
      _prevIntersection = CalculateMousePlaneIntersection(interactorCamera, mousePosition, viewSize, DrawingPlane);

      if (MarkingStarted != null)
      {
        MarkingStarted.Invoke();
      }
    }

    public void OnMarking(IInteractorCamera interactorCamera, Vector2 mousePosition, Vector2 viewSize)
    {
      // Small screen moves are skipped, e.g. from (100,100) to (102,101) has length about 2.24,
      // under 3.
      if ((_prevMousePos - mousePosition).Length < Tolerance)
      {
        return;
      }

      var currentIntersection = CalculateMousePlaneIntersection(interactorCamera, mousePosition, viewSize, DrawingPlane);

      if (!_prevIntersection.HasValue || !currentIntersection.HasValue)
      {
        return;
      }

      // If the world step is too short, neither the stored intersection nor the mouse position
      // advance, so movement accumulates until a long enough segment can be added.
      if ((_prevIntersection.Value - currentIntersection.Value).Length > Tolerance)
      {
        var segment = new Segment3(_prevIntersection.Value, currentIntersection.Value);
        _segments.Add(segment);

        if (Marking != null)
        {
          Marking.Invoke(_markingCamera);
        }

        _prevIntersection = currentIntersection;
        _prevMousePos = mousePosition;
      }
    }

    public void OnMarkingEnd(IInteractorCamera interactorCamera, Vector2 mousePosition, Vector2 viewSize)
    {
      // A press with no qualifying movement raises no MarkingEnded.
      if (!_segments.Any())
      {
        return;
      }

      if (MarkingEnded != null)
      {
        MarkingEnded.Invoke(_markingCamera);
      }
    }

    // operations
    public void OnEnd()
    {
      // Clearing Position makes the next session pick a new plane.
      Position = null;

      ClearCursorGraphics();
      ClearDrawbleAreaGraphics();

      if (MarkingFinished != null)
      {
        MarkingFinished.Invoke();
      }
    }

    /// <summary>
    /// Turns the mouse position into a world ray and intersects it with the plane; null when the
    /// intersection yields none.
    /// </summary>
    private static Vector3? CalculateMousePlaneIntersection(IInteractorCamera interactorCamera, Vector2 mousePosition, Vector2 viewSize, Plane3 drawingPlane)
    {
      Vector3 mouseOrigin;
      UnitVector3 mouseDirection;
      interactorCamera.ConvertViewToWorld(ref mousePosition, ref viewSize, out mouseOrigin, out mouseDirection);
      var mouseRay = new Ray3(mouseOrigin, mouseDirection);

      var intersection = IntersectionRay3.IntersectionWith(mouseRay, drawingPlane);
      return intersection;
    }

    private void VisualizeCursor(IInteractorCamera interactorCamera, Vector2 viewSize, Vector3 pickPosition, UnitVector3 pickNormal)
    {
      ClearCursorGraphics();

      const double scaleFactor = 20;
      // The highlight size is GraphicsHelper's scale at the pick point multiplied by 20.
      var scaleLenth = GraphicsHelper.CalculateScaleFactor((InteractorCamera)interactorCamera, viewSize, pickPosition);
      var cursorSegments = GraphicsHelper.GeneratePlaneHighlight(pickPosition, pickNormal, scaleLenth * scaleFactor);

      _tempCursorGraphics = new MarkupEntityMultiMaterial();
      _tempCursorGraphics.AddSegments3(cursorSegments, MarkupMaterialType.CustomMarkupNormal);

      _tempGraphics.AddTemporaryGraphics(_tempCursorGraphics);
    }

    /// <summary>
    /// Intersects the picked plane with a plane facing the camera and projects that line to the
    /// screen. If the projected origin lies inside the view, it hatches the side away from the pick
    /// and adds a warning text. Always returns true, also when the planes do not intersect.
    /// </summary>
    private bool VisualizeDrawableArea(IInteractorCamera interactorCamera, Vector2 viewSize, Vector3 pickPosition, UnitVector3 pickNormal)
    {
      ClearDrawbleAreaGraphics();

      var pickedPlane = new Plane3(pickNormal, pickPosition);

      var highlightSegments = new List<Segment2>();
      // Plane normal to the view direction, placed 1e7 units ahead of the camera.
      var cameraDirectionPlane = new Plane3(interactorCamera.CameraDirection, interactorCamera.CameraLocation + interactorCamera.CameraDirection * 1e7);
      var planePlaneIntersection = IntersectionPlane3.IntersectionWith(pickedPlane, cameraDirectionPlane);
      if (planePlaneIntersection == null)
      {
        return true;
      }

      var planePlaneIntersectionOrigin = planePlaneIntersection.Value.Origin;
      // Second point 1000 units along the line, used only to find the line's screen direction.
      var planePlaneIntersectionDirection = planePlaneIntersectionOrigin + (planePlaneIntersection.Value.Direction * 1000);
      Vector2 intersectionOriginView;
      Vector2 intersectionDirectionView;
      interactorCamera.ConvertWorldToView(ref planePlaneIntersectionOrigin, ref viewSize, out intersectionOriginView);
      interactorCamera.ConvertWorldToView(ref planePlaneIntersectionDirection, ref viewSize, out intersectionDirectionView);

      Vector2 pickPositionView;
      interactorCamera.ConvertWorldToView(ref pickPosition, ref viewSize, out pickPositionView);

      // Y is flipped to measure from the opposite edge, e.g. Y=100 in a 600-high view becomes 500.
      intersectionOriginView = new Vector2(intersectionOriginView.X, viewSize.Y - intersectionOriginView.Y);
      intersectionDirectionView = new Vector2(intersectionDirectionView.X, viewSize.Y - intersectionDirectionView.Y);
      pickPositionView = new Vector2(pickPositionView.X, viewSize.Y - pickPositionView.Y);

      const string WarningText = "Not drawable area";
      if (intersectionOriginView.X > 0 && intersectionOriginView.X <= viewSize.X && intersectionOriginView.Y > 0 && intersectionOriginView.Y <= viewSize.Y)
      {
        var direction = intersectionOriginView - intersectionDirectionView;
        var defaultSegmentDirection = direction.GetNormalized();

        // Extent is half the view diagonal and is doubled below to get the full length, e.g. 1000
        // for an 800x600 view.
        var highlightSegment = new Segment2(intersectionOriginView, defaultSegmentDirection, viewSize.Length / 2);
        highlightSegments.Add(highlightSegment);

        var highlightSegmentLength = highlightSegment.Extent * 2;

        var highlightSegmentPerpendicularDirection = highlightSegment.Direction.Perpendicular();
        // Flips the perpendicular if it points back toward the pick, so the hatching lies on the
        // side of the line away from the picked point.
        if (highlightSegmentPerpendicularDirection.Dot((intersectionOriginView - pickPositionView).GetNormalized()) < 0)
        {
          highlightSegmentPerpendicularDirection = highlightSegmentPerpendicularDirection.Inverted();
        }

        // One perpendicular every 10 units along the segment; with length 1000 that gives 101
        // lines, at 0, 10 and so on up to 1000.
        for (var extent = 0.0; extent <= highlightSegmentLength; extent += 10)
        {
          var extentVertex = highlightSegment.NegativeEnd + highlightSegment.Direction * extent;
          var extentHighlightSegment = new Segment2(extentVertex, extentVertex + highlightSegmentPerpendicularDirection * highlightSegmentLength);
          highlightSegments.Add(extentHighlightSegment);
        }
        
        // Text offset of 3.5 units per character along the hatch direction and along X, e.g. 17
        // characters give 59.5.
        var textVector = highlightSegmentPerpendicularDirection * WarningText.Length * 3.5;
        var baseVector = Vector2.UnitX * WarningText.Length * 3.5;
        Vector3 position;

        // The world anchor comes from the view corner at (0, viewSize.Y), moved 10 units along its
        // ray.
        var camPosition = new Vector2(0, viewSize.Y);
        UnitVector3 camDirection;
        interactorCamera.ConvertViewToWorld(ref camPosition, ref viewSize, out position, out camDirection);

        var textPosition = new PositionVector(position + camDirection * 10);
        _tempDrawableAreaGraphics = new MarkupEntityMultiMaterial();
        _tempDrawableAreaGraphics.AddSegments2(textPosition, highlightSegments, MarkupMaterialType.CustomMarkupNormal);
        _tempDrawableAreaGraphics.AddMarkupText(textPosition, highlightSegment.Origin + textVector + baseVector, WarningText);

        _tempGraphics.AddTemporaryGraphics(_tempDrawableAreaGraphics);
      }

      return true;
    }

    /// <summary>
    /// Removes the entity held in the field from the temporary graphics; the field itself keeps its
    /// value.
    /// </summary>
    private void ClearDrawbleAreaGraphics()
    {
      _tempGraphics.RemoveTemporaryGraphics(_tempDrawableAreaGraphics);
    }

    private void ClearCursorGraphics()
    {
      _tempGraphics.RemoveTemporaryGraphics(_tempCursorGraphics);
    }
  }
}
