namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// Names of link types.
    /// </summary>
    public static class LinkTypeNames
    {
        /// <summary>
        /// Parts links name
        /// </summary>
        public static readonly string Parts = "parts";

        /// <summary>
        /// Redlines links name
        /// </summary>
        public static readonly string Redlines = "markups";

        /// <summary>
        /// Model groups links name
        /// </summary>
        public static readonly string ModelGroups = "modelgroups";

        /// <summary>
        /// Model files links name
        /// </summary>
        public static readonly string ModelFiles = "modelfiles";

        /// <summary>
        /// Model fingerprint links name
        /// </summary>
        public static readonly string ModelFingerprints = "modelfingerprints";

        /// <summary>
        /// Comments links name
        /// </summary>
        public static readonly string Comments = "comments";

        /// <summary>
        /// Snapshot links name
        /// </summary>
        public static readonly string Snapshots = "snapshots";

        /// <summary>
        /// View group links name
        /// </summary>
        public static readonly string ViewGroups = "viewgroups";

        /// <summary>
        /// Views links name
        /// </summary>
        public static readonly string Views = "views";

        /// <summary>
        /// Image links name
        /// </summary>
        public static readonly string Image = "image";

        /// <summary>
        /// Item links name
        /// </summary>
        public static readonly string Items = "items";

        /// <summary>
        /// Attachments links name
        /// </summary>
        public static readonly string Attachments = "attachments";
    }
}
