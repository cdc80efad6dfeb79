/*
 * Exposes the reference objects held by an implementing container.
 */
using System.Collections.Generic;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer
{
    public interface IObjectContainer
    {
        IEnumerable<ReferenceObject> Entities { get; }
    }
}
