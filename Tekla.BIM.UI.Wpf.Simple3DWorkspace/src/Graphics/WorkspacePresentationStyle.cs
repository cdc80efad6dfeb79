/*
 * Keeps a presentation style whose values change only through CopyFrom. Every per-state property
 * for reference objects, markups, clip planes and grids reads the base value, and its setter
 * discards whatever is assigned. CopyFrom copies the incoming style into the base only when the
 * two styles differ, and only then raises Changed. Listeners therefore hear of a change once for
 * each CopyFrom call that actually changes this style.
 */
using System;
using System.Drawing;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.Wpf;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
  /// <summary>
  /// An entity presentation style for this control.
  /// </summary>
  internal sealed class WorkspacePresentationStyle : PresentationStyle
  {
    #region Construction

    /// <inheritdoc cref="PresentationStyle"/>
    public override void CopyFrom(IPresentationStyle presentationStyle)
    {
      // A null source fails at once with ArgumentNullException, before any comparison or copy is
      // made.
      if (presentationStyle == null)
      {
        throw new ArgumentNullException("presentationStyle");
      }

      // When the incoming style already equals this one, nothing is copied and Changed is not
      // raised, so an unchanged style never notifies its listeners.
      if (!Equals(presentationStyle))
      {
        base.CopyFrom(presentationStyle);

        // Changed is raised only after base.CopyFrom returns, so handlers that read this style see
        // the copied values.
        Changed.Raise(this, PresentationStyleChangedEventArgs.Empty);
      }
    }

    #endregion

    #region Limitations

    /// <inheritdoc/>
    public override ReferenceObjectState HiddenObjects
    {
      get
      {
        return base.HiddenObjects;
      }

      // The assigned value is dropped. Setting this property directly leaves HiddenObjects as the
      // base reports it and raises no Changed event.
      set
      {
      }
    }

    /// <inheritdoc/>
    public override ReferenceObjectState NormalObjects
    {
      get
      {
        return base.NormalObjects;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override ReferenceObjectState SelectedObjects
    {
      get
      {
        return base.SelectedObjects;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override ReferenceObjectState HighlightedObjects
    {
      get
      {
        return base.HighlightedObjects;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override ReferenceObjectState HighlightedSelectedObjects
    {
      get
      {
        return base.HighlightedSelectedObjects;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override MarkupEntityState NormalMarkups
    {
      get
      {
        return base.NormalMarkups;
      }

      // The markup-state setters discard their values in the same way as the object-state setters
      // above.
      set
      {
      }
    }

    /// <inheritdoc/>
    public override MarkupEntityState SelectedMarkups
    {
      get
      {
        return base.SelectedMarkups;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override MarkupEntityState HighlightedMarkups
    {
      get
      {
        return base.HighlightedMarkups;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override MarkupEntityState HighlightedSelectedMarkups
    {
      get
      {
        return base.HighlightedSelectedMarkups;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override DynamicClippingPlaneState NormalClipPlanes
    {
      get
      {
        return base.NormalClipPlanes;
      }

      // The clip-plane state setters also ignore the assigned value; reads always come from the
      // base.
      set
      {
      }
    }

    /// <inheritdoc/>
    public override DynamicClippingPlaneState SelectedClipPlanes
    {
      get
      {
        return base.SelectedClipPlanes;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override DynamicClippingPlaneState HighlightedClipPlanes
    {
      get
      {
        return base.HighlightedClipPlanes;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override DynamicClippingPlaneState HighlightedSelectedClipPlanes
    {
      get
      {
        return base.HighlightedSelectedClipPlanes;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override GridLineState NormalGrids
    {
      get
      {
        return base.NormalGrids;
      }

      // The grid-line state setters likewise leave the value unchanged and raise no event.
      set
      {
      }
    }

    /// <inheritdoc/>
    public override GridLineState SelectedGrids
    {
      get
      {
        return base.SelectedGrids;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override GridLineState HighlightedGrids
    {
      get
      {
        return base.HighlightedGrids;
      }

      set
      {
      }
    }

    /// <inheritdoc/>
    public override GridLineState HighlightedSelectedGrids
    {
      get
      {
        return base.HighlightedSelectedGrids;
      }

      set
      {
      }
    }


    #endregion

    #region IEntityPresentationStyle members

    /// <inheritdoc/>
    public event EventHandler<PresentationStyleChangedEventArgs> Changed;

    #endregion
  }
}
