/*
 * Wraps a non-null ModelPart for property display. It exposes the part's attribute sets and its
 * assembly attribute sets with duplicates removed. It also exposes a Visibility flag that
 * collapses the assembly section when the part has no assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer.ViewModel.Entities.Entity
{
    public sealed class EntityPropertiesViewModel
    {
        public EntityPropertiesViewModel(ModelPart modelPart)
        {
            if (modelPart == null)
                throw new ArgumentNullException("modelPart");

            ModelPart = modelPart;

            // The flag is computed once here, so a later change to ModelPart.Assembly does not
            // update it.
            ShowAssemblyAttributes = (ModelPart.Assembly != null ? Visibility.Visible : Visibility.Collapsed);
        }

        public IEnumerator<ReferenceObjectAttributeSet> AttributeSets
        {
            // Each get builds a new Distinct pass over the sets, using their default equality, and
            // returns an enumerator rather than a sequence. For example, a set listed twice is
            // yielded once.
            get { return ModelPart.AttributeSets.Distinct().GetEnumerator(); }
        }

        public IEnumerator<ReferenceObjectAttributeSet> AssemblyAttributeSets
        {
            get { return ModelPart.AssemblyAttributeSets.Distinct().GetEnumerator(); }
        }

        public Visibility ShowAssemblyAttributes
        {
            get;
            private set;
        }

        public ModelPart ModelPart
        {
            get;
            private set;
        }
    }
}
