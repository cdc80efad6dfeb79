namespace Tekla.Reviewer.ViewModel
{
  /// <summary>Source of markups for primitives.</summary>
  /// <typeparam name="TPrimitive">Primitive type.</typeparam>
  public interface IPrimitiveMarkups<TPrimitive> : IMarkupsSource, IItemsSource<ISelectableMarkup>
  {
    /// <summary>Gets the set of hidden primitives.</summary>
    /// <value>The view model-based set of <see cref="TPrimitive">TPrimitive</see> instances that are to be hidden. Never null.</value>
    WPF.IObservableSet<TPrimitive> HiddenPrimitives { get; }
  }
}
