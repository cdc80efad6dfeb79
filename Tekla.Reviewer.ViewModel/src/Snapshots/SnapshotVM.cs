/*
 * Wraps one Snapshot, which must not be null, for binding. The preview picture has no field of its
 * own here: it is read from and written to the snapshot.
 */
using System;
using System.Drawing;
using Tekla.BIM.Toolkit;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Snapshots
{
    /// <summary>
    /// A snapshot with the picture of the view it keeps.
    /// </summary>
    public sealed class SnapshotVM : BindingSource
    {
        public SnapshotVM(Snapshot snapshot)
        {
            if (snapshot == null)
                throw new ArgumentNullException("snapshot");
            Snapshot = snapshot;
        }

        public Snapshot Snapshot { get; private set; }

        public Bitmap PreviewImage
        {
            get { return Snapshot.PreviewImage; }
            // The setter raises PreviewImage without comparing values, so setting the same bitmap
            // again still notifies the bindings.
            set { Snapshot.PreviewImage = value; RaisePropertyChanged("PreviewImage"); }
        }
    }
}
