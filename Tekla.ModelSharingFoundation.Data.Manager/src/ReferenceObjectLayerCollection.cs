/*
 * Enumerates pairs of reference object and layer name for one loaded reference file, each
 * enumeration getting a fresh ReferenceObjectLayerEnumerator; it is a plain sequence, not a
 * dictionary, so keys are not checked for uniqueness.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
  internal class ReferenceObjectLayerCollection : IEnumerable<KeyValuePair<ReferenceObject, string>>
  {
    private readonly Interop.ReferenceFile referenceFile;
   
    internal ReferenceObjectLayerCollection(Interop.ReferenceFile referenceFile)
    {
      this.referenceFile = referenceFile;
    }
    
    public IEnumerator<KeyValuePair<ReferenceObject, string>> GetEnumerator()
    {
      return new ReferenceObjectLayerEnumerator(referenceFile);
    }
    
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
