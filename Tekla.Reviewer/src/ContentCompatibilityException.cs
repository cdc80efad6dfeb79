/*
 * Import failure for incompatible imported content, with a default message when none is given.
 */
namespace Tekla.Reviewer
{
    public class ContentCompatibilityException : ImportException
    {
        public ContentCompatibilityException()
            : base("Imported content is incompatible.")
        {
        }

        public ContentCompatibilityException(string message)
            : base(message)
        {
        }
    }
}
