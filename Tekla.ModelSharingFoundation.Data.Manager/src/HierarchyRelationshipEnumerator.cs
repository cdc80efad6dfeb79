/*
 * Exposes the hierarchy relationships of a foreign object import database as an IEnumerator of
 * ReferenceObjectHierarchyRelationship by wrapping the interop hierarchy enumerator. The wrapper
 * holds no state of its own: MoveNext, Current, Reset and Dispose each pass straight to that inner
 * enumerator.
 */
using System.Collections.Generic;

using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
    internal class HierarchyRelationshipEnumerator : IEnumerator<ReferenceObjectHierarchyRelationship>
    {
        private readonly HierarchyEnumerator hierarchyEnumerator;

        #region Construction

        internal HierarchyRelationshipEnumerator(ForeignObjectImportDatabase foreignObjectImportDatabase)
        {
            hierarchyEnumerator = new HierarchyEnumerator(foreignObjectImportDatabase);
        }
        #endregion Construction
        #region Public Methods

        public ReferenceObjectHierarchyRelationship Current
        {
            get { return hierarchyEnumerator.CurrentGeneric; }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        /// <summary>
        /// Passes disposal on to the inner enumerator, which no other wrapper shares because each
        /// instance creates its own in the constructor.
        /// </summary>
        public void Dispose()
        {
            hierarchyEnumerator.Dispose();
        }

        public bool MoveNext()
        {
            return hierarchyEnumerator.MoveNext();
        }

        public void Reset()
        {
            hierarchyEnumerator.Reset();
        }

        #endregion Public Methods
    }
}
