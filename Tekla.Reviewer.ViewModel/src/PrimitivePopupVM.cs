/*
 * Extends a popup view model over primitives with the reference objects linked to its items. These
 * are collected once from the project data during construction and exposed read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel
{
    public class PrimitivePopupVM<T> : PopupVM<T> where T : Primitive
    {
        public IEnumerable<ReferenceObject> AssociatedEntities { get { return _readonlyAssociatedEntities; } }

        public PrimitivePopupVM(IEnumerable<T> items, IProjectData projectData) : base(items)
        {
            if (projectData == null)
            {
                throw new ArgumentNullException("projectData");
            }
            // Links are looked up per item and duplicates are removed, so an entity shared by two
            // items is listed once. Later changes are not picked up.
            _associatedEntities.AddRange(items.SelectMany(i => projectData.GetLinkedReferenceObjects(i)).Distinct());
            _readonlyAssociatedEntities = _associatedEntities.AsReadOnly();
        }

        private readonly ObservableCollection<ReferenceObject> _associatedEntities = new ObservableCollection<ReferenceObject>();
        private readonly IEnumerable<ReferenceObject> _readonlyAssociatedEntities;
    }
}
