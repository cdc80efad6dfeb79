/*
 * Lets callers enumerate the import log entries of one loaded reference file, creating a separate
 * ImportLogEnumerator over the shared interop file for each enumeration.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
  internal sealed class ImportLogEntryCollection : IEnumerable<ImportLogEntry>
  {
    /// <summary>
    /// Disposed by the owning ReferenceFile, not here.
    /// </summary>
    private readonly Interop.ReferenceFile referenceFile;
  
    internal ImportLogEntryCollection(Interop.ReferenceFile referenceFile)
    {
      this.referenceFile = referenceFile;
    }
      
    public IEnumerator<ImportLogEntry> GetEnumerator()
    {
      return new ImportLogEnumerator(referenceFile);
    }
      
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
