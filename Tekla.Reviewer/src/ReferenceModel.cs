/*
 * Wraps a Model and answers queries over its reference objects and attribute sets, treating a
 * missing collection or map on the model as empty. The model holds two maps, one from objects to
 * their sets and one from sets to their objects. Both Find overloads filter the sets and then
 * follow the set-to-object map, so what they return depends on that map rather than on the object
 * list. Dispose does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer
{
    /// <summary>
    /// The objects of a loaded model and their attribute sets, read from its <see cref="Model"/>.
    /// </summary>
    public sealed class ReferenceModel : IDisposable
    {
        public ReferenceModel(Model model)
        {
            // Model is assigned only here, and the members below read it without checking it for
            // null.
            Primitives.Require.ArgumentNotNull(model, "model");
            Model = model;
        }

        public Model Model { get; private set; }

        public IEnumerable<ReferenceObject> ReferenceObjects
        {
            get { return Model.ReferenceObjects ?? Enumerable.Empty<ReferenceObject>(); }
        }

        public IEnumerable<ReferenceObjectAttributeSet> ReferenceObjectAttributeSets
        {
            get { return Model.AttributeSets ?? Enumerable.Empty<ReferenceObjectAttributeSet>(); }
        }

        public IEnumerable<ReferenceObject> Find(Func<ReferenceObjectAttribute, bool> predicate)
        {
            // A single matching attribute selects its whole set, so every object of any set that
            // holds one is returned.
            return Find(set => set.Attributes.Any(predicate));
        }

        public IEnumerable<ReferenceObject> Find(Func<ReferenceObjectAttributeSet, bool> predicate)
        {
            // Distinct removes repeats of an object reached through several matching sets; for
            // example, object A in matching sets S1 and S2 appears once.
            return ReferenceObjectAttributeSets.Where(predicate).SelectMany(GetReferenceObjects).Distinct();
        }

        public bool ContainsReferenceObject(ReferenceObject referenceObject)
        {
            // This reads the model's own list with the same null-as-empty rule, so it gives false
            // when the model has no list.
            return Model.ReferenceObjects != null && Model.ReferenceObjects.Contains(referenceObject);
        }

        public IEnumerable<ReferenceObjectAttributeSet> GetReferenceObjectAttributeSets(ReferenceObject referenceObject)
        {
            return Model.ReferenceObjectToAttributeSets == null ? Enumerable.Empty<ReferenceObjectAttributeSet>() : Model.ReferenceObjectToAttributeSets[referenceObject];
        }

        public IEnumerable<ReferenceObject> GetReferenceObjects(ReferenceObjectAttributeSet referenceObjectAttributeSet)
        {
            // A null map gives an empty sequence, so Find returns nothing rather than failing when
            // the model lacks this map.
            return Model.AttributeSetToReferenceObjects == null ? Enumerable.Empty<ReferenceObject>() : Model.AttributeSetToReferenceObjects[referenceObjectAttributeSet];
        }

        /// <summary>
        /// The model keeps its reference file; it is released when the model is removed.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
