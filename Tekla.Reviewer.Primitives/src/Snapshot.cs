namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// Primitive for camera snapshot.
    /// </summary>
    public sealed class Snapshot : SnapshotBase
    {
        /// <summary>
        /// Name of this library in Reviewers data structure.
        /// </summary>
        public static readonly string LibraryName = "snapshots";

        /// <summary>
        /// Initializes a new instance of the <see cref="Snapshot"/> class.
        /// </summary>
        public Snapshot()
            : base(LibraryName)
        {
        }
    }
}
