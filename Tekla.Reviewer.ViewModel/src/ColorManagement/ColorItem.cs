/*
 * Pairs one color with a sequence of reference objects. Both are set only in the constructor, so
 * the item never changes after it is built.
 */
using System.Collections.Generic;
using Tekla.BIM.Toolkit;
using Tekla.ModelSharingFoundation.Data;
using System.Drawing;

namespace Tekla.Reviewer.ViewModel.ColorManagement
{
    public class ColorItem : Tekla.BIM.Toolkit.BindingSource
    {
        public ColorItem(Color color, IEnumerable<ReferenceObject> referenceObjects)
        {
            this.Color = color;
            this.ReferenceObjects = referenceObjects;
        }

        public IEnumerable<ReferenceObject> ReferenceObjects { get; private set; }

        public Color Color { get; private set; }
    }
}
