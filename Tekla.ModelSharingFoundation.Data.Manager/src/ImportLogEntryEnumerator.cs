/*
 * Wraps the interop import log enumerator for a foreign object import database so its entries can
 * be read through the generic IEnumerator of ImportLogEntry. Each call is forwarded unchanged, so
 * the order of entries and the result of MoveNext are whatever the inner enumerator yields.
 */
using System.Collections.Generic;

using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
    internal class ImportLogEntryEnumerator : IEnumerator<ImportLogEntry>
    {
        private readonly ImportLogEnumerator importLogEnumerator;

        #region Construction

        internal ImportLogEntryEnumerator(ForeignObjectImportDatabase foreignObjectImportDatabase)
        {
            importLogEnumerator = new ImportLogEnumerator(foreignObjectImportDatabase);
        }
        #endregion Construction
        #region Public Methods

        /// <summary>
        /// Read Current only after MoveNext has returned true, as the IEnumerator contract
        /// requires.
        /// </summary>
        public ImportLogEntry Current
        {
            get { return importLogEnumerator.CurrentGeneric; }
        }

        object System.Collections.IEnumerator.Current
        {
            get { return Current; }
        }

        public void Dispose()
        {
            importLogEnumerator.Dispose();
        }

        public bool MoveNext()
        {
            return importLogEnumerator.MoveNext();
        }

        public void Reset()
        {
            importLogEnumerator.Reset();
        }

        #endregion Public Methods
    }
}
