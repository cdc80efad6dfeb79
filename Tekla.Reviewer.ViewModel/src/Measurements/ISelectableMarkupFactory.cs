namespace Tekla.Reviewer.ViewModel.Measurements
{
  using Primitives;

  /// <summary>Measurement graphics factory.</summary>
  public interface ISelectableMarkupFactory
  {
    /// <summary>Checks whether reliable graphics can be created for specified measurement.</summary>
    /// <param name="measurement"><see cref="Measurement">Measurement</see> to check.</param>
    /// <returns>Value indicating whether measurement graphics can be created for this <see cref="Measurement">Measurement</see>.</returns>
    /// <example>Measurement graphics cannot be created for the measurement which start or end point points to a Top Plate, in which the measurement
    /// would be placed and another Top Plate. Measurements graphics cannot be drawn, because they are supposed to measure plate thickness.</example>
    bool CanCreate(Measurement measurement);

    /// <summary>Creates graphics for specified measurement.</summary>
    /// <param name="measurement"><see cref="Measurement">Measurement</see> for which graphics should be created.</param>
    /// <returns><see cref="ISelectableMarkup">ISelectableMarkup</see> <see cref="Markup">markup</see> for graphics of the specified measurement.</returns>
    ISelectableMarkup Create(Measurement measurement);
  }
}
