/*
 * Journal record of markup entities of one type being attached or detached. The entities are
 * copied into a private list, which the record exposes as an IEnumerable.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records
{
  public enum MarkupEntityModifier
  {
    Attach,
    Detach
  }

  public class MarkupEntityChange : Record
  {
    private readonly List<MarkupEntity> markupEntities;

    public MarkupEntityChange(MarkupEntityType markupEntityType, IEnumerable<MarkupEntity> markupEntities, MarkupEntityModifier modifier)
    {
      this.MarkupEntityType = markupEntityType;
      // The sequence is enumerated once here, so later changes to the caller's collection don't
      // reach the record. A null sequence throws ArgumentNullException.
      this.markupEntities = new List<MarkupEntity>(markupEntities);
      this.Modifier = modifier;
    }

    public MarkupEntityType MarkupEntityType { get; private set; }

    public IEnumerable<MarkupEntity> MarkupEntities
    {
      get { return this.markupEntities; }
    }

    public MarkupEntityModifier Modifier { get; private set; }
  }
}
