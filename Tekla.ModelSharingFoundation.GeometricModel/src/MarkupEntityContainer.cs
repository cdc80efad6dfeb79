using System;
using System.Collections.Generic;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
  using Data;

  /// <summary>
  /// Container class for holding type and corresponding markup entity objects.
  /// </summary>
  public class MarkupEntityContainer
  {
    /// <summary>
    /// Duplicates in the source sequence collapse to one entry, using MarkupEntity's own equality.
    /// </summary>
    private readonly HashSet<MarkupEntity> markupEntities;


    /// <summary>
    /// Don't use, this class will be removed.
    /// </summary>
    [Obsolete("Please do not use, this class will be removed.")]
    public MarkupEntityContainer(MarkupEntityType markupEntityType, IEnumerable<MarkupEntity> markupEntities)
    {
      Type = markupEntityType;
      // The sequence is copied into a new set, so later changes to the caller's collection are not
      // seen here; a null sequence throws.
      this.markupEntities = new HashSet<MarkupEntity>(markupEntities);
    }

    /// <summary>
    /// Type of markup entity.
    /// </summary>
    public MarkupEntityType Type { get; private set; }


    /// <summary>
    /// Add ability to retrieve markup entity collection
    /// </summary>
    public IEnumerable<MarkupEntity> MarkupEntityCollection {
      // Callers get the live set typed as IEnumerable, so it reads in no particular order.
      get { return markupEntities; }
    }


    /// <summary>
    /// Checks whether the HashSet contains given markup entity
    /// </summary>
    /// <param name="markupEntity">MarkupEntity</param>
    /// <returns>bool</returns>
    public bool Contains(MarkupEntity markupEntity) {
      return markupEntities.Contains(markupEntity);
    }
  }
}
