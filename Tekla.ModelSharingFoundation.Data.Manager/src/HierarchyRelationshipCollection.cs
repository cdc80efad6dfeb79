/*
 * Makes the parent-child relationships of one loaded reference file enumerable; the collection
 * only holds the interop file and builds a new HierarchyEnumerator for each enumeration, storing
 * no relationships itself.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
  internal sealed class HierarchyRelationshipCollection : IEnumerable<ReferenceObjectHierarchyRelationship>
  {
    private readonly Interop.ReferenceFile referenceFile;
  
    internal HierarchyRelationshipCollection(Interop.ReferenceFile referenceFile)
    {
      this.referenceFile = referenceFile;
    }
      
    public IEnumerator<ReferenceObjectHierarchyRelationship> GetEnumerator()
    {
      return new HierarchyEnumerator(referenceFile);
    }
      
    /// <summary>
    /// Routes non-generic enumeration to the generic path.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
