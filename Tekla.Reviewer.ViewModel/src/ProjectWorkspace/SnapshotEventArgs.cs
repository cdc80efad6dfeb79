/*
 * Event arguments that carry a Snapshot, rejecting null so handlers can rely on it being set.
 */
using System;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.ProjectWorkspace {
    public class SnapshotEventArgs : EventArgs {
        public SnapshotEventArgs( Snapshot snapshot ) {
            if( snapshot == null ) {
                throw new ArgumentNullException( "snapshot" );
            }
            Snapshot = snapshot;
        }

        public Snapshot Snapshot { get; private set; }
    }
}
