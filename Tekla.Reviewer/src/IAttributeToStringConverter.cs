using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Converts a reference object attribute to its string form.
    /// </summary>
    public interface IAttributeToStringConverter
    {
        /// <summary>
        /// Gives the string form of one attribute.
        /// </summary>
        string ToString(ReferenceObjectAttribute attribute);
    }
}
