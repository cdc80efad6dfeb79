/*
 * A snapshot whose identifier is created from the "views" library name.
 */
namespace Tekla.Reviewer.Primitives
{
    public sealed class View : SnapshotBase
    {
        public static readonly string LibraryName = "views";

        public View()
            : base(LibraryName)
        {
        }
    }
}
