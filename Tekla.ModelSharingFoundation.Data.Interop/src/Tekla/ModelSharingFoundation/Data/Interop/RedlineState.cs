namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Display state of a redline.
    /// </summary>
    public enum RedlineState
    {
        Hidden,
        Normal,
        Highlighted,
        Selected
    }

    /// <summary>
    /// Line width of a redline, in pixels.
    /// </summary>
    public enum RedlineWidth
    {
        Width1,
        Width2,
        Width4,
        Width8,
        RedlineWidth1 = Width1,
        RedlineWidth2 = Width2,
        RedlineWidth4 = Width4,
        RedlineWidth8 = Width8
    }
}
