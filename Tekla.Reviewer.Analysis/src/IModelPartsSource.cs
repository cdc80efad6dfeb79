/*
 * Declares lookups that return model parts matching a composite filter or belonging to a reference
 * object, plus the models.
 */
namespace Tekla.Reviewer.Analysis
{
    using System.Collections.Generic;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.Reviewer.Primitives;

    internal interface IModelPartsSource
    {
        IEnumerable<ModelPart> GetParts(CompositeFilterDescriptor filter);

        ModelPart GetPart(ReferenceObject referenceObject);

        IEnumerable<Model> Models { get; }
    }
}
