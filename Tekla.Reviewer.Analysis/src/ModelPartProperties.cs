namespace Tekla.Reviewer.Analysis
{
    /// <summary>
    /// Model part properties.
    /// </summary>
    public static class ModelPartProperties
    {
        /// <summary>
        /// Part identifier property.
        /// </summary>
        public static readonly string Identifier = "Identifier";

        /// <summary>
        /// Part model file identifier.
        /// </summary>
        public static readonly string ModelFileIdentifier = "ModelFile.Identifier";

        /// <summary>
        /// Part model group identifier.
        /// </summary>
        public static readonly string ModelGroupIdentifier = "ModelGroup.Identifier";
    }
}
