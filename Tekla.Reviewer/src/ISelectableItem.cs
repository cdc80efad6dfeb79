using Tekla.Common.Geometry;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Represents an item can be shown and selected in the viewer.
    /// </summary>
    public interface ISelectableItem
    {
        /// <summary>
        /// Gets the unique identifier for the item.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Gets a value indicating whether the item is visible.
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Gets a value indicating whether the item is selected.
        /// </summary>
        bool IsSelected { get; }      

        /// <summary>
        /// Gets a value indicating whether the item is highlighted.
        /// </summary>
        bool IsHighlighted { get; }

        /// <summary>
        /// Gets the bounding box for the selected item in model coordinate space.
        /// </summary>
        AxisAlignedBox3 BoundingBox { get; }
    }
}
