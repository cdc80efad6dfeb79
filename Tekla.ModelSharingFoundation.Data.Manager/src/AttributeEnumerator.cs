/*
 * Adapts the interop attribute enumerator over a foreign object import database to the standard
 * generic IEnumerator of ReferenceObjectAttributeEntry. Every member forwards to the one inner
 * enumerator built in the constructor, so position, reset and disposal state all live there.
 */
using System.Collections.Generic;

using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
    internal class AttributeEnumerator : IEnumerator<ReferenceObjectAttributeEntry>
    {
        private readonly AttributesEnumerator attributesEnumerator;

        #region Construction

        internal AttributeEnumerator(ForeignObjectImportDatabase foreignObjectImportDatabase)
        {
            attributesEnumerator = new AttributesEnumerator(foreignObjectImportDatabase);
        }

        #endregion Construction

        #region Public Methods

        public ReferenceObjectAttributeEntry Current
        {
            get { return attributesEnumerator.CurrentGeneric; }
        }

        /// <summary>
        /// This explicit non-generic member reuses the typed Current, so callers of either
        /// interface get the same entry.
        /// </summary>
        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public void Dispose()
        {
            attributesEnumerator.Dispose();
        }

        public bool MoveNext()
        {
            return attributesEnumerator.MoveNext();
        }

        public void Reset()
        {
            attributesEnumerator.Reset();
        }

        #endregion Public Methods
    }
}
