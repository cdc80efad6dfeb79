/*
 * Interactive viewport operations: zooming, rotating, area selection, picking geometry with the
 * given PickTypes and cycling among the candidates, and custom cursors.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.WPF;

namespace Tekla.Reviewer.Services
{
    public interface IViewportInteractive : IRedlineMarker, INotifyPropertyChanged
    {
        void ZoomTo(IEnumerable<ISelectableItem> selectableItems);

        void ZoomToSelectedItems();

        void ZoomToWorldArea();

        void RotateToItemUnderMouse();

        /// <summary>
        /// The callback receives the final PickResult. The two optional preview functions default
        /// to null and receive the snap result and the pick result as bool-returning predicates.
        /// </summary>
        void Pick(PickTypes pickTypes, [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Does not need to be checked because it does not affect model data")]System.Action<PickResult> callback, System.Func<PickResult, bool> previewSnapResult = null, System.Func<PickResult, bool> previewPickResult = null);

        void CancelPick();

        bool CyclePickResults();

        bool IsAreaSelecting { get; set; }

        /// <summary>
        /// Returns an integer cursor id, which is what TrySetDefaultCursor takes as its argument.
        /// </summary>
        int CreateDefaultCursor(System.Drawing.Bitmap bitmap, int hotSpotX, int hotSpotY, int transparentColorKeyRed, int transparentColorKeyGreen, int transparentColorKeyBlue);

        bool TrySetDefaultCursor(int cursorId);

        void ClearDefaultCursor();
    }
}
