namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics {
    /// <summary>
    /// Indicate picking mode when performing picking operation.
    /// </summary>
    public enum PickingMode {
        /// <summary>
        /// Box or clip-plane picking only takes items whose whole extent lies inside the region.
        /// </summary>
        CompletelyInside,
        /// <summary>
        /// Also takes items that the region boundary intersects, so it returns a superset of
        /// CompletelyInside.
        /// </summary>
        CompletelyOrPartiallyInside,
        /// <summary>
        /// Other names of the modes above: a crossing area or a bounding (window) area.
        /// </summary>
        Cross = CompletelyOrPartiallyInside,
        Bounding = CompletelyInside
    };

}
