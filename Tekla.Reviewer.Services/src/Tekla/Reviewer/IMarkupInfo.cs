/*
 * A markup with its primary entity, its position and a non-generic sequence of primitives.
 */
using System.Collections;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer
{
    public interface IMarkupInfo: IEntityContainer
    {
        ISelectableEntity PrimaryEntity { get; }
        PositionVector Position { get; }
        IEnumerable Primitives { get; }
    }
}
