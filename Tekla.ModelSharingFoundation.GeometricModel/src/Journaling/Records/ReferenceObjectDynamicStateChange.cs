/*
 * Journal record of a reference object state applied to a group of reference objects, which the
 * constructor copies into a private list.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records
{
  public class ReferenceObjectDynamicStateChange : Record
  {
    private readonly List<ReferenceObject> referenceObjects;

    public ReferenceObjectDynamicStateChange(IEnumerable<ReferenceObject> referenceObjects, ReferenceObjectState referenceObjectState)
    {
      this.State = referenceObjectState;
      this.referenceObjects = new List<ReferenceObject>(referenceObjects);
    }

    /// <summary>
    /// Unlike the object list, the state has a public setter, so code holding the record can change
    /// it after the record was logged.
    /// </summary>
    public ReferenceObjectState State { get; set; }

    public IEnumerable<ReferenceObject> ReferenceObjects
    {
      get { return this.referenceObjects; }
    }
  }
}
