/*
 * Cancelable event arguments that add an IConstrainInfo to the inherited Cancel flag.
 */
using System.ComponentModel;

namespace Tekla.Reviewer.ViewModel.Issues {
    public class ConstrainCancelEventArgs : CancelEventArgs {
        public IConstrainInfo ConstrainInfo { get; set; }
    }
}
