/*
 * Lets callers step through the foreign objects of an import database as ReferenceObject values
 * via the standard generic IEnumerator. A single ForeignObjectsEnumerator, created per instance
 * from the given database, does the work, and this class only forwards MoveNext, Current, Reset
 * and Dispose to it.
 */
using System.Collections.Generic;

using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
    internal class ReferenceObjectEnumerator : IEnumerator<ReferenceObject>
    {
        private readonly ForeignObjectsEnumerator foreignObjectsEnumerator;

        #region Construction

        internal ReferenceObjectEnumerator(ForeignObjectImportDatabase foreignObjectImportDatabase)
        {
            foreignObjectsEnumerator = new ForeignObjectsEnumerator(foreignObjectImportDatabase);
        }
        #endregion Construction
        #region Public Methods

        public ReferenceObject Current
        {
            // Takes the inner enumerator's CurrentGeneric, which is already typed as
            // ReferenceObject, so no cast is needed here.
            get { return foreignObjectsEnumerator.CurrentGeneric; }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public void Dispose()
        {
            foreignObjectsEnumerator.Dispose();
        }

        public bool MoveNext()
        {
            return foreignObjectsEnumerator.MoveNext();
        }

        public void Reset()
        {
            foreignObjectsEnumerator.Reset();
        }

        #endregion Public Methods
    }
}
