namespace Tekla.ModelSharingFoundation.GeometricModel
{
    /// <summary>
    /// Markup entity type.
    /// </summary>
    public class MarkupEntityType
    {
        /// <summary>
        /// Constructs an immutable object.
        /// </summary>
        /// <param name="normalPresentation">The markup entity normal presentation.</param>
        /// <param name="highlightedPresentation">The markup entity highlighted presentation.</param>
        /// <param name="selectedPresentation">The markup entity selected presentation.</param>
        public MarkupEntityType(
            MarkupEntityPresentation normalPresentation,
            MarkupEntityPresentation highlightedPresentation,
            MarkupEntityPresentation selectedPresentation)
        {
            // A class with private setters fixes all three presentations at construction; each is
            // a struct, so this holds its own copy.
            NormalPresentation = normalPresentation;
            // Highlighted and selected presentations are given independently; nothing here
            // requires them to differ from normal.
            HighlightedPresentation = highlightedPresentation;
            SelectedPresentation = selectedPresentation;
        }

        /// <summary>
        /// Gets the normal markup entity presentation.
        /// </summary>
        public MarkupEntityPresentation NormalPresentation { get; private set; }

        /// <summary>
        /// Gets the highlighted markup entity presentation.
        /// </summary>
        public MarkupEntityPresentation HighlightedPresentation { get; private set; }

        /// <summary>
        /// Gets the selected markup entity presentation.
        /// </summary>
        public MarkupEntityPresentation SelectedPresentation { get; private set; }
    }
}
