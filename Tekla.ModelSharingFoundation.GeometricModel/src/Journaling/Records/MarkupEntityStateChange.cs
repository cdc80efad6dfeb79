/*
 * Journal record that applies one markup state to a group of markup entities.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records
{
  public class MarkupEntityStateChange : Record
  {
    private readonly List<MarkupEntity> markupEntities;

    public MarkupEntityStateChange(IEnumerable<MarkupEntity> markupEntities, MarkupEntityState state)
    {
      // Copies the entities so the record keeps the group as it was at construction. A null
      // sequence throws.
      this.markupEntities = new List<MarkupEntity>(markupEntities);
      this.State = state;
    }

    public IEnumerable<MarkupEntity> MarkupEntities
    {
      get { return this.markupEntities; }
    }

    public MarkupEntityState State { get; private set; }
  }
}
