/*
 * Turns a measurement into a selectable markup by asking an imported graphics factory for two
 * renderings of the same start and end picks, one plain and one highlighted. CanCreate gates
 * Create: it resolves both ends into points and refuses pairs that cannot be resolved or lie too
 * close together. Create runs the same check again before building anything. The graphics factory
 * is supplied by composition through the Import property, so it must be set before either method
 * runs.
 */
namespace Tekla.Reviewer.ViewModel.Measurements
{
  using Tekla.Reviewer.Primitives;
  using ModelSharingFoundation.Data;
  using ModelSharingFoundation.GeometricModel;
  using Reviewer.Services;
  using System;
  using System.ComponentModel.Composition;

  using Tekla.Common.Geometry;

  /// <summary>
  /// Exported through composition as the implementation of the factory interface; the imported
  /// graphics factory is its only state.
  /// </summary>
  [Export(typeof(ISelectableMarkupFactory))]
  internal sealed class SelectableMarkupFactory : ISelectableMarkupFactory
  {
    /// <exception cref="ArgumentNullException">measuremet is null.</exception>
    public bool CanCreate(Measurement measurement)
    {
      if (measurement == null)
      {
        throw new ArgumentNullException("measurement");
      }

      // Both conditions must hold: the points must resolve, and they must be at least 0.001 apart,
      // e.g. ends 0.0005 apart are refused.
      Vector3 startPoint, endPoint;
      return
        MeasurementGraphicsFactory.GetMeasurementPoints(measurement.Start.ToPickResult(), measurement.End.ToPickResult(), out startPoint, out endPoint)
        && !IfTooClose(startPoint, endPoint);
    }

    // operations

    /// <exception cref="ArgumentNullException">measuremet is null.</exception>
    /// <exception cref="NotSupportedException">Cannot create graphics for this measurement.</exception>
    public ISelectableMarkup Create(Measurement measurement)
    {
      if (measurement == null)
      {
        throw new ArgumentNullException("measurement");
      }

      if (!CanCreate(measurement))
      {
        throw new NotSupportedException("Cannot create graphics for this measurement.");
      }

      // Graphics can still come back null after CanCreate passed, so each null result is reported
      // as NotSupportedException instead of being returned.
      var markupEntity = MeasurementGraphicsFactory.CreateGraphics(
          measurement.Start.ToPickResult(), measurement.End.ToPickResult(), MeasurementGraphics.MeasurementGraphicsState.NotSelected, measurement.UnitType);

      if (markupEntity == null)
      {
        throw new NotSupportedException("Cannot create graphics for this measurement.");
      }

      // The highlighted copy combines the NotSelected and Highlighted flags and is handed to
      // SelectableMarkup next to the plain one.
      var highlightedMarkupEntity = MeasurementGraphicsFactory.CreateGraphics(
          measurement.Start.ToPickResult(), measurement.End.ToPickResult(),
          MeasurementGraphics.MeasurementGraphicsState.NotSelected | MeasurementGraphics.MeasurementGraphicsState.Highlighted, measurement.UnitType);

      if (highlightedMarkupEntity == null)
      {
        throw new NotSupportedException("Cannot create graphics for this measurement.");
      }
      return new SelectableMarkup(markupEntity, MarkupEntityType.Measurement, measurement, highlightedMarkupEntity);
    }

    [Import(typeof(MeasurementGraphics.IMeasurementGraphicsFactory))]
    internal MeasurementGraphics.IMeasurementGraphicsFactory MeasurementGraphicsFactory { get; set; }

    private static bool IfTooClose(Vector3 startPoint, Vector3 endPoint)
    {
      const double TooCloseTolerance = 0.001;
      return (startPoint.DistanceTo(endPoint) < TooCloseTolerance);
    }
  }
}
