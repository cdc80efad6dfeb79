namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    /// <summary>
    /// In orthogonal projection the camera's ViewScale applies; in perspective, its ViewAngle
    /// applies.
    /// </summary>
    public enum ProjectionType
    {
        Orthogonal,
        Perspective,
        // Other names of the orthogonal projection.
        Parallel = Orthogonal,
        Orthographic = Orthogonal
    }
}
