/*
 * Describes a grid plane drawn from a reference file: its names, tags, transform, elevation,
 * bounds and normal, plus visibility, highlight and selection flags. Only LastPopupOpenPosition is
 * settable; ReplaceHighlightedLines changes the highlighted lines.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    using System.Collections.Generic;
    using Tekla.BIM.Quantities;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;

    public interface IGrid
    {
        string ElevationName { get; }

        string ProductName { get; }

        string Tags { get; }

        GridPlane GridPlane { get; }

        ReferenceFile ReferenceFile { get; }

        string ModelFileName { get; }

        AffineTransform3 Transform { get; }

        bool IsVisible { get; }

        bool IsHighlighted { get; }

        bool IsSelected { get; }

        bool IsAvailable { get; }

        Length Elevation { get; }

        AxisAlignedBox3 BoundingBox { get; }

        UnitVector3 Normal { get; }

        Vector3 LastPopupOpenPosition { get; set; }

        IEnumerable<GridLine> HighlightedLines { get; }

        ReferenceObjectGuid Guid { get; }

        /// <summary>
        /// lines defaults to null.
        /// </summary>
        void ReplaceHighlightedLines(IEnumerable<GridLine> lines = null);
    }
}
