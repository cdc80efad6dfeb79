namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Display state of a reference object in the geometric model.
    /// </summary>
    public enum ReferenceObjectState
    {
        Default,
        Highlighted,
        Selected,
        HighlightedSelected,
        Wireframe,
        Hidden,
        Transparent,
        Ghost,
        WireframeHighlighted,
        WireframeSelected,
        WireframeHighlightedSelected,
        TransparentHighlighted,
        TransparentSelected,
        TransparentHighlightedSelected
    }
}
