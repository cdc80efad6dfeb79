/*
 * Journal record of a color presentation tied to a reference object state, together with the
 * reference objects it applied to.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records
{
  public class StatePresentationChange : Record
  {
    private readonly List<ReferenceObject> effectedReferenceObjects;

    public StatePresentationChange(ReferenceObjectState referenceObjectState, ColorPresentationSettings colorPresentation, IEnumerable<ReferenceObject> effectedReferenceObjects)
    {
      this.State = referenceObjectState;
      this.ColorPresentation = colorPresentation;

      // Copied so later edits to the caller's collection don't reach the record; a null sequence
      // throws.
      this.effectedReferenceObjects = new List<ReferenceObject>(effectedReferenceObjects);
    }

    /// <summary>
    /// Both State and ColorPresentation have public setters and can change after the record is
    /// logged.
    /// </summary>
    public ReferenceObjectState State { get; set; }

    public ColorPresentationSettings ColorPresentation { get; set; }

    public IEnumerable<ReferenceObject> ReferenceObjects
    {
      get { return this.effectedReferenceObjects; }
    }
  }
}
