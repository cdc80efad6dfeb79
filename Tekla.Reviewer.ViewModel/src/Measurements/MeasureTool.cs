/*
 * Runs an interactive two-click distance measurement in the 3D workspace and reports each finished
 * measurement through MeasurementCompleted. State moves from Disabled to NothingPicked,
 * FirstPicked and SecondPicked; Start and Stop switch between Disabled and picking, while OnPicked
 * advances the steps. Every pick callback requests the next pick from Workspace.Picker, with
 * OnPicked handling clicks and OnPreviewSnap handling hover snaps, which draws a temporary preview
 * markup from the start to the candidate end. After a second valid pick the measurement is raised
 * and Start runs again, so the tool stays ready until stopped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.MeasurementGraphics;
using Tekla.Reviewer.ViewModel.Settings;

namespace Tekla.Reviewer.ViewModel.Measurements
{
  [Export(typeof(IMeasureTool))]
  internal sealed class MeasureTool : BindingSource, IMeasureTool, ITool, IPartImportsSatisfiedNotification
  {
    #region Private Fields

    /// <summary>
    /// Magnify behavior placed in the workspace while the tool is active; its MouseCursor shows
    /// whether the point under the mouse can be measured.
    /// </summary>
    private readonly Magnify _behavior = new Magnify();

    #endregion

    #region MeasurementCompleted Event
    private EventHandler<EventArgs<Tekla.Reviewer.Primitives.Measurement>> _measurementCompleted;
    #endregion

    #region Export Parameters

    [Import(typeof(IModelParts))]
    public IModelParts ModelParts { private get; set; }

    [Import(typeof(IWorkspace))]
    public IWorkspace Workspace { private get; set; }

    [Import(typeof(QuantityUnitSettings))]
    public QuantityUnitSettings Settings { private get; set; }

    [Import(typeof(IMeasurementGraphicsFactory))]
    public IMeasurementGraphicsFactory MeasurementGraphicsFactory { private get; set; }

    [Import(typeof(IMeasurements))]
    public IMeasurements Measurements { private get; set; }

    #endregion


    public MeasureTool()
    {
    }


    #region Private Properties

    private MeasureToolState _state;

    public MeasureToolState State
    {
      get { return _state; }
      private set
      {
        if (_state != value)
        {
          var oldState = _state;
          _state = value;
          RaisePropertyChanged("State");

          // IsActive is derived from State, so its change notice is raised only when the state
          // enters or leaves Disabled.
          if (oldState == MeasureToolState.Disabled ||
              value == MeasureToolState.Disabled)
            RaisePropertyChanged("IsActive");
        }
      }
    }

    private IMarkup _markup;

    /// <summary>
    /// Write-only holder for the current preview markup. Setting a different value removes the
    /// previous markup from the workspace; the new markup must already have been added by the
    /// caller, as OnPreviewSnap does.
    /// </summary>
    private IMarkup PreviewGraphics
    {
      set
      {
        if (value != _markup)
        {
          Workspace.SuppressChanges(() => Workspace.Markups.Remove(_markup));
          _markup = value;
        }
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Gives the model part identifier of the picked reference object, or an empty string when
    /// there is no reference object or its geometry classification is Invalid.
    /// </summary>
    private string GetReferenceObjectIdentifier(PickResult pickResult)
    {
      if (pickResult.ReferenceObject != null)
      {
        if (pickResult.ReferenceObject.GeometryClassification.GeometryClassificationType != GeometryClassificationType.Invalid)
        {
          return ModelParts.GetPart(pickResult.ReferenceObject).Identifier;
        }
      }

      return string.Empty;
    }

    private void OnPicked(PickResult pickResult)
    {
      // Picks with no result type, or that hit a center point, do not count as measurement points.
      var isValid = pickResult.Type != PickResultTypes.None && pickResult.PointType != PickResultPointType.Center;

      switch (this.State)
      {
        // A callback arriving after Stop only clears the cursor and requests no further pick.
        case MeasureToolState.Disabled:
          this._behavior.MouseCursor = null;
          break;

        case MeasureToolState.NothingPicked:
          if (isValid)
          {
            this.StartPoint = pickResult;
            this.State = MeasureToolState.FirstPicked;

            var supportedPicks = MeasurementGraphicsFactory.SupportedEndPickTypes | PickTypes.MousePoint;
            // After the start point, the end is picked with the factory's end pick types plus
            // mouse points.
            Workspace.Picker.Pick(supportedPicks, OnPicked, OnPreviewSnap);
          }
          else
          {
            // An invalid first click keeps the state and asks again for a start point.
            var supportedPicks = MeasurementGraphicsFactory.SupportedStartPickTypes | PickTypes.MousePoint;
            Workspace.Picker.Pick(supportedPicks, OnPicked, OnPreviewSnap);
          }
          break;

        case MeasureToolState.FirstPicked:
          // A second click counts only if the factory can build committed graphics from the start
          // and this pick; otherwise the end pick is requested again.
          if (isValid)
          {
            var graphic = MeasurementGraphicsFactory.CreateGraphics(StartPoint, pickResult, MeasurementGraphicsState.Committed, Settings.LengthMeasurementUnit, Settings.LengthMeasurementUnitFormat.FormatString);
            isValid = (graphic != null);
          }

          if (isValid)
          {
            this.EndPoint = pickResult;
            this.State = MeasureToolState.SecondPicked;

            var measurement = new Tekla.Reviewer.Primitives.Measurement
            {
              Start = this.StartPoint.ToMeasurementPick(),
              End = this.EndPoint.ToMeasurementPick(),
              UnitType = this.Settings.LengthMeasurementUnit,
              QuantityUnit = this.Settings.GetLenghtMeasurementUnitKey(),
              QuantityUnitFormat = this.Settings.GetLenghtMeasurementUnitFormatKey()
            };

            measurement.Start.ReferenceObject = GetReferenceObjectIdentifier(this.StartPoint);
            measurement.End.ReferenceObject = GetReferenceObjectIdentifier(this.EndPoint);

            RaiseMeasurementCompleted(measurement);
            // Start goes through Stop, so State passes through Disabled (IsActive listeners see
            // false, then true) before returning to NothingPicked with cleared points and preview;
            // SecondPicked lasts only while the measurement is built and raised.
            Start();
          }
          else
          {
            var supportedPicks = MeasurementGraphicsFactory.SupportedEndPickTypes | PickTypes.MousePoint;
            Workspace.Picker.Pick(supportedPicks, OnPicked, OnPreviewSnap);
          }
          break;
      }
    }

    private bool hasMeasure;

    public void OnImportsSatisfied()
    {
      this.Measurements.Changed += (s, e) => MeasuremensChanged(e);
    }
    
    private void MeasuremensChanged(ChangedEventArgs changedEventArgs)
    {
      // HasMeasure is refreshed from the measurement count only for markups changes; other change
      // kinds are ignored.
      if (changedEventArgs is Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.MarkupsChangedEventArgs)
      {
        this.HasMeasure = (this.Measurements.Count > 0);
      }
    }
    
    /// <summary>
    /// Hover callback that returns whether the snap is accepted and, when it is, replaces the
    /// preview markup. Before the first pick every snap is accepted with no preview; after it, a
    /// snap equal to the start point is accepted and clears the preview.
    /// </summary>
    private bool OnPreviewSnap(PickResult snapResult)
    {
      var isValid = snapResult.Type != PickResultTypes.None && snapResult.PointType != PickResultPointType.Center;
      var accepted = false;
      MarkupEntity newPreviewGraphics = null;

      switch (this.State)
      {
        case MeasureToolState.Disabled:
          this._behavior.MouseCursor = null;
          break;

        case MeasureToolState.NothingPicked:
          accepted = true;
          break;

        case MeasureToolState.FirstPicked:
          if (!StartPoint.Equals(snapResult))
          {
            // Center snaps are moved by AdjustEndPoint and drawn in Preview style, while other
            // snaps are drawn in Snap style.
            if (snapResult.PointType == PickResultPointType.Center)
            {
              snapResult.Point = AdjustEndPoint(snapResult.Point.Value, Workspace.Camera);
              newPreviewGraphics = MeasurementGraphicsFactory.CreateGraphics(StartPoint, snapResult, MeasurementGraphicsState.Preview, Settings.LengthMeasurementUnit, Settings.LengthMeasurementUnitFormat.FormatString);
            }
            else
            {
              newPreviewGraphics = MeasurementGraphicsFactory.CreateGraphics(StartPoint, snapResult, MeasurementGraphicsState.Snap, Settings.LengthMeasurementUnit, Settings.LengthMeasurementUnitFormat.FormatString);
            }

            // When the factory returns no graphics the snap is rejected and the existing preview
            // stays.
            accepted = (newPreviewGraphics != null);
          }
          else
            accepted = true;
          break;
      }

      if (accepted)
      {
        Workspace.SuppressChanges(() =>
        {
          PreviewGraphics = newPreviewGraphics != null ? Workspace.Markups.Add(PresentationStyles.Measurement, newPreviewGraphics, VisualState.VisibleSelected) : null;
        });
      }

      // The cursor follows the same validity rule OnPicked uses, even for accepted snaps.
      this._behavior.MouseCursor = isValid ? MouseCursors.MeasureCrosshairCursor : MouseCursors.DisabledMeasureCrosshairCursor;
      return accepted;
    }

    /// <summary>
    /// Moves a center-snapped end point onto a plane built from the camera direction and an anchor
    /// p0 taken from the start pick. A point start uses its point, a line-segment start uses the
    /// segment origin, a plane start returns the start point itself and any other start returns end
    /// unchanged. The ray from end runs along the camera direction for parallel projection, or
    /// along the line from the camera location through end for perspective; if it misses the plane,
    /// end is returned as is.
    /// </summary>
    private Vector3 AdjustEndPoint(Vector3 end, ICamera camera)
    {
      Vector3 p0;
      if (StartPoint.Type.HasFlag(PickResultTypes.Point))
      {
        var start = StartPoint.Point;
        p0 = start.Value;
      }
      else if (StartPoint.Type.HasFlag(PickResultTypes.LineSegment))
      {
        p0 = StartPoint.LineSegment.Value.Origin;
      }
      else if (StartPoint.Type.HasFlag(PickResultTypes.Plane))
      {
        var start = StartPoint.Point;
        return start.Value;
      }
      else
        return end;

      var plane = new Plane3(camera.Direction, p0);
      var normal = camera.ProjectionType == Tekla.BIM.UI.Wpf.Simple3DWorkspace.ProjectionType.Parallel
        ? camera.Direction
        : (end - camera.Location).GetNormalized();

      // Example with a parallel camera, taking the plane as passing through p0 = (0,0,0) with
      // direction (0,0,-1) as normal: an end of (2,3,5) follows the ray down to (2,3,0).
      var ray = new Ray3(end, normal);

      if (!IntersectionPlane3.Intersects(plane, ray))
        return end;

      return IntersectionPlane3.IntersectionWith(plane, ray).Value;
    }

    private void RaiseMeasurementCompleted(Tekla.Reviewer.Primitives.Measurement measurement)
    {
      _measurementCompleted.Raise(this, new EventArgs<Tekla.Reviewer.Primitives.Measurement>(measurement));
    }
    #endregion

    #region Properties

    PickResult StartPoint { get; set; }
    PickResult EndPoint { get; set; }

    public event EventHandler<EventArgs<Tekla.Reviewer.Primitives.Measurement>> MeasurementCompleted
    {
      add { _measurementCompleted += value; }
      remove { _measurementCompleted -= value; }
    }

    #endregion

    #region ITool Members
    void ITool.Activated()
    {
      Start();
    }

    void ITool.Deactivated()
    {
      Stop();
    }

    /// <summary>
    /// Setting IsActive to its current value does nothing; otherwise it runs Start or Stop.
    /// </summary>
    public bool IsActive
    {
      get { return State != MeasureToolState.Disabled; }

      set
      {
        if (IsActive != value)
        {
          if (value)
          {
            Start();
          }
          else
          {
            Stop();
          }
        }
      }
    }

    /// <summary>
    /// Calls Stop first so a pending pick is cancelled and the behavior is not inserted twice, then
    /// clears the points and preview, shows the disabled crosshair until a valid snap, and asks for
    /// a start point.
    /// </summary>
    public void Start()
    {
      Stop();
      State = MeasureToolState.NothingPicked;

      StartPoint = null;
      EndPoint = null;
      PreviewGraphics = null;

      _behavior.MouseCursor = MouseCursors.DisabledMeasureCrosshairCursor;
      Workspace.Behaviors.Insert(0, _behavior);

      Workspace.Picker.Pick(MeasurementGraphicsFactory.SupportedStartPickTypes | PickTypes.MousePoint, OnPicked, OnPreviewSnap);
    }

    public void Stop()
    {
      if (State != MeasureToolState.Disabled)
      {
        State = MeasureToolState.Disabled;
        Workspace.Picker.Cancel();

        StartPoint = null;
        EndPoint = null;
        PreviewGraphics = null;

        Workspace.Behaviors.Remove(_behavior);
      }
    }
    #endregion

    public bool HasMeasure
    {
      get
      {
        return this.hasMeasure;
      }

      set
      {
        if (this.hasMeasure.Equals(value))
          return;

        this.hasMeasure = value;
        this.RaisePropertyChanged("HasMeasure");
      }
    }
  }
}
