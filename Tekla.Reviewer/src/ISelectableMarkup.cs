using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents a selectable markup.
    /// </summary>
    public interface ISelectableMarkup : ISelectableItem
    {
        /// <summary>
        /// Gets the type of selected markup item.
        /// </summary>
        MarkupEntityType MarkupEntityType { get; }

        /// <summary>
        /// Gets the original data-object corresponded with the markup.
        /// </summary>
        object DataObject { get; }
    }
}
