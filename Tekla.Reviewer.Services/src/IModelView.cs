/*
 * The full model view contract: it combines the viewport, content, context, clipping, temporary
 * graphics, selection indexes and interaction, and adds default view handling, a preview bitmap,
 * and view change and double-click events.
 */
using System;
using Tekla.WPF;

namespace Tekla.Reviewer.Services
{
    public interface IModelView : IViewport, IViewportContent, IClippingPlanes, ITemporaryGraphics, IViewportContext, ISelectableItemIndex, ISelectableEntityIndex, ISelectableMarkupIndex, IViewportInteractive
    {
        void CreateDefaultView();

        void DeleteDefaultView();

        System.Drawing.Bitmap GetPreviewImage();

        event EventHandler ViewChanged;
        event EventHandler<SelectableItemEventArgs> ModelViewLeftDoubleClicked;
    }
}
