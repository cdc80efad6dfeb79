/*
 * Turns the drawable information of a reference file into pairs of reference object and layer name
 * by wrapping a DrawableInformationEnumerator; moving, resetting and disposing are passed to it,
 * and Current converts its current item.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data.Interop;

namespace Tekla.ModelSharingFoundation.Data
{
  internal sealed class ReferenceObjectLayerEnumerator : IEnumerator<KeyValuePair<ReferenceObject, string>>
  {
    private readonly DrawableInformationEnumerator drawableInformationEnumerator;
    
    internal ReferenceObjectLayerEnumerator(Interop.ReferenceFile referenceFile)
    {
      drawableInformationEnumerator = new DrawableInformationEnumerator(referenceFile);
    }

    public KeyValuePair<ReferenceObject, string> Current
    {
      get
      {
        // Each read builds a new pair from the inner enumerator's current item, so read it only
        // after MoveNext returns true.
        DrawableInformation drawableInformation = drawableInformationEnumerator.CurrentGeneric;
        return new KeyValuePair<ReferenceObject, string>(drawableInformation.ReferenceObject, drawableInformation.LayerName);
      }
    }

    object System.Collections.IEnumerator.Current
    {
      get
      {
        return Current;
      }
    }
  
    public void Dispose()
    {
      this.drawableInformationEnumerator.Dispose();
    }

    public bool MoveNext()
    {
      return drawableInformationEnumerator.MoveNext();
    }

    public void Reset()
    {
      drawableInformationEnumerator.Reset();
    }
    
  }
}
