/*
 * Stands in as the picker of a workspace with nothing to show, through one shared instance. Pick
 * keeps and calls nothing, so a caller waiting for its callback never gets a result. IsPicking is
 * always false, SnapTolerance always reads 0, and Accept, Cancel and SnapToNextResult do nothing.
 */
using System;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// Picker of the empty workspace: it never picks, so callbacks are never called.
    /// </summary>
    internal sealed class DefaultPicker : IPicker
    {
        public static readonly DefaultPicker Instance = new DefaultPicker();

        private DefaultPicker()
        {
        }

        public bool IsPicking
        {
            get { return false; }
        }

        public double SnapTolerance
        {
            get { return 0; }
            set { }
        }

        public void Pick(PickTypes pickTypes, Action<PickResult> callback, Func<PickResult, bool> previewSnapResult = null, Func<PickResult, bool> previewPickResult = null)
        {
        }

        public void Accept()
        {
        }

        public void Cancel()
        {
        }

        public void SnapToNextResult()
        {
        }
    }
}
