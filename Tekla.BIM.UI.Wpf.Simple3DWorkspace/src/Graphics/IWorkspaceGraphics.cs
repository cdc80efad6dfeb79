/*
 * Collection that enumerates its drawing pens. Add creates a pen for a MarkupEntityType and
 * returns it; Remove and Contains take such a pen.
 */
using System.Collections.Generic;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public interface IWorkspaceGraphics : IEnumerable<IWorkspaceGraphicsPen>
    {
        int Count { get; }

        void Clear();

        IWorkspaceGraphicsPen Add(MarkupEntityType type);

        void Remove(IWorkspaceGraphicsPen pen);

        bool Contains(IWorkspaceGraphicsPen pen);
    }
}
