/*
 * Exposes the attribute entries of one loaded reference file as a sequence that can be enumerated
 * again and again; each enumeration gets a fresh AttributesEnumerator over the same interop file.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
  internal sealed class AttributeCollection : IEnumerable<ReferenceObjectAttributeEntry>
  {
    /// <summary>
    /// Shared with the owning ReferenceFile, which disposes it; this collection does not.
    /// </summary>
    private readonly Interop.ReferenceFile referenceFile;
  
    internal AttributeCollection(Interop.ReferenceFile referenceFile)
    {
      this.referenceFile = referenceFile;
    }
      
    public IEnumerator<ReferenceObjectAttributeEntry> GetEnumerator()
    {
      return new AttributesEnumerator(referenceFile);
    }
      
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
