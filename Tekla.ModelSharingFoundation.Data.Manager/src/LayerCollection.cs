/*
 * Enumerates the layer names of one loaded reference file as strings, with a new LayerEnumerator
 * created for every enumeration over the same interop file.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
  internal sealed class LayerCollection : IEnumerable<string>
  {
    private readonly Interop.ReferenceFile referenceFile;

    internal LayerCollection(Interop.ReferenceFile referenceFile)
    {
      this.referenceFile = referenceFile;
    }
      
    public IEnumerator<string> GetEnumerator()
    {
      return new LayerEnumerator(referenceFile);
    }
      
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
