namespace Tekla.Reviewer
{
    /// <summary>
    /// Provides a list of markups.
    /// </summary>
    public interface IMarkupsSource : IItemsSource<ISelectableMarkup>
    {
        /// <summary>
        /// Settable by consumers, so a markup source is switched on or off through this contract
        /// rather than by replacing it.
        /// </summary>
        bool IsEnabled { get; set; }
    }
}
