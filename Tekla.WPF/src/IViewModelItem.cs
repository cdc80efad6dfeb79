namespace Tekla.WPF
{
    /// <summary>
    /// A list row whose selection and hover state the list view keeps in its own sets.
    /// </summary>
    public interface IViewModelItem
    {
        bool IsSelected { get; set; }

        bool IsHighlighted { get; set; }
    }
}
