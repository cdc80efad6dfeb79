namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics {
    /// <summary>
    /// Common Ifc layer names
    /// </summary>
    public static class IfcLayerNames {
        /// <summary>
        /// Ifc cut errors layer name
        /// </summary>
        public const string IfcCutErrors = "Ifc cut errors";
    }
}
