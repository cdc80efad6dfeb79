using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.ViewModel.Entities;

namespace Tekla.Reviewer.ViewModel.ModelView
{
  public sealed partial class EntityCommands
  {
    /// <summary>
    /// The objects a command parameter stands for: a part with its sub-objects, the parts of a
    /// group, an object, an identifier of a part in the loaded models, or any sequence of these.
    /// </summary>
    private IEnumerable<ReferenceObject> TranslateParameter( object parameter )
    {
      var part = parameter as ModelPart;
      if ( part != null )
        return part.ReferenceObjects;

      var group = parameter as EntityGroup;
      if ( group != null )
        return group.Parts.SelectMany( p => p.ReferenceObjects );

      var referenceObject = parameter as ReferenceObject;
      if ( referenceObject != null )
        return new[] { referenceObject };

      var identifier = parameter as string;
      if ( identifier != null )
        return ModelParts.GetParts( identifier ).SelectMany( p => p.ReferenceObjects );

      var items = parameter as IEnumerable;
      if ( items != null )
        return items.Cast<object>().SelectMany( TranslateParameter ).Distinct();

      return Enumerable.Empty<ReferenceObject>();
    }
  }
}
