/*
 * Picking contract. Pick starts with the requested PickTypes and a result callback plus optional
 * preview predicates; Accept, Cancel and SnapToNextResult steer it.
 */
using System;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    public interface IPicker
    {
        bool IsPicking { get; }

        double SnapTolerance { get; set; }

        void Pick(PickTypes pickTypes, Action<PickResult> callback, Func<PickResult, bool> previewSnapResult = null, Func<PickResult, bool> previewPickResult = null);

        void Accept();

        void Cancel();

        void SnapToNextResult();
    }
}
