/*
 * Describes how the workspace draws each kind of content in each visual condition. Reference
 * objects, markups, clip planes and grids each get a state for normal, selected, highlighted and
 * highlighted-while-selected. Only reference objects also get a hidden state. Styles compare
 * through IEquatable, and CopyFrom takes the values from another style.
 */
using System;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    public interface IPresentationStyle : IEquatable<IPresentationStyle>
    {
        ReferenceObjectState HiddenObjects { get; }

        ReferenceObjectState NormalObjects { get; }

        ReferenceObjectState SelectedObjects { get; }

        ReferenceObjectState HighlightedObjects { get; }

        ReferenceObjectState HighlightedSelectedObjects { get; }

        MarkupEntityState NormalMarkups { get; }

        MarkupEntityState SelectedMarkups { get; }

        MarkupEntityState HighlightedMarkups { get; }

        MarkupEntityState HighlightedSelectedMarkups { get; }

        DynamicClippingPlaneState NormalClipPlanes { get; }

        DynamicClippingPlaneState SelectedClipPlanes { get; }

        DynamicClippingPlaneState HighlightedClipPlanes { get; }

        DynamicClippingPlaneState HighlightedSelectedClipPlanes { get; }

        GridLineState NormalGrids { get; }

        GridLineState SelectedGrids { get; }

        GridLineState HighlightedGrids { get; }

        GridLineState HighlightedSelectedGrids { get; }

        void CopyFrom(IPresentationStyle presentationStyle);
    }
}
