/*
 * Presents the drawable information of one loaded reference file as a sequence that can be
 * enumerated again, giving every foreach its own DrawableInformationEnumerator over the shared
 * interop file.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
  internal sealed class DrawableInformationCollection : IEnumerable<DrawableInformation>
  {
    private readonly Interop.ReferenceFile referenceFile;
  
    internal DrawableInformationCollection(Interop.ReferenceFile referenceFile)
    {
      this.referenceFile = referenceFile;
    }
      
    public IEnumerator<DrawableInformation> GetEnumerator()
    {
      return new DrawableInformationEnumerator(referenceFile);
    }
      
    /// <summary>
    /// Non-generic callers get the same enumerator as generic ones.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
