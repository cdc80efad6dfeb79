/*
 * Markup that produces a MarkupEntity, either plainly or for a given VisualState, and carries a
 * bounding box and an arbitrary DataObject.
 */
using System;
using Tekla.Common.Geometry;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    public interface IMarkup : IEquatable<IMarkup>
    {
        MarkupEntity GetMarkupEntity();

        MarkupEntity GetMarkupEntity(VisualState visualState);

        AxisAlignedBox3 BoundingBox { get; }

        object DataObject { get; set; }
    }
}
