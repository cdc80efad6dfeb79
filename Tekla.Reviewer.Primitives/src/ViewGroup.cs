/*
 * A named primitive whose identifier comes from the "viewgroups" library name; it adds no state of
 * its own.
 */
namespace Tekla.Reviewer.Primitives
{
    public sealed class ViewGroup : NamedPrimitive
    {
        public static readonly string LibraryName = "viewgroups";

        public ViewGroup()
            : base(CreateIdentifier(LibraryName))
        {
        }
    }
}
