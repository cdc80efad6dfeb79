namespace Tekla.Reviewer.ViewModel.Redlining
{
  using Reviewer.Primitives;
  using System;

  /// <summary>
  /// Reveiw Redlines markup manager.
  /// </summary>
  public interface IRedlineMarkups : IMarkupsSource, IItemsSource<ISelectableMarkup>
  {
    /// <summary>
    /// Adds and makes visible Markup for the specified Redline.
    /// </summary>
    /// <param name="redline">Redline to make visible.</param>
    /// <exception cref="ArgumentException">The item is already present, <paramref name="redline"/> has empty Markup,
    /// or <paramref name="redline"/> has the same Markup color as the selection color.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="redline"/> is <see langword="null"/>.</exception>
    /// <exception cref="NoSpaceException">Could not reserve space for <paramref name="redline"/> Markup.</exception>
    void Add(Redline redline);

    /// <summary>
    /// Removes Redline Markup if it's present.
    /// </summary>
    /// <param name="redline">Redline to remove.</param>
    /// <returns><see langword="true"/> if Redline is successfully removed; otherwise, <see langword="false"/>.</returns>
    bool Remove(Redline redline);

    /// <summary>
    /// Removes if this markup is known to this manager.
    /// </summary>
    /// <param name="markup">Markup to remove.</param>
    /// <returns>
    /// <c>true</c> if <paramref name="markup"/> is successfully removed; otherwise, <c>false</c>.This method also returns <c>false</c>
    /// if <paramref name="markup"/> was not part of this object.
    /// </returns>
    /// <exception cref="ArgumentNullException"><paramref name="markup">markup</paramref> is <see langword="null"/>.</exception>
    /// <remarks>If <paramref name="markup"/> was the only selected markup then <see cref="IMarkupsSource.SelectedMarkups"/> should also be <c>null</c>.
    ///  If <paramref name="markup"/> is part of SelectedMarkups, it should be removed from it.</remarks>
    bool Remove(ISelectableMarkup markup);

    /// <summary>
    /// Removes all markups.
    /// </summary>
    void Clear();
  }
}
