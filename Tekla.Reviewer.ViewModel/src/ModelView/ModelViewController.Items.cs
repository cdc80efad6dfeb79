using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.Reviewer.ViewModel.ModelView {
    internal sealed partial class ModelViewController {
        /// <summary>
        /// The items a command works on: those given, one or a sequence, or with no parameter
        /// what is selected in the 3D view (objects, markups and clip planes).
        /// </summary>
        private IList<object> GetSelectableItems(object itemOrCollection) {
            if(itemOrCollection == null) {
                return Workspace.Objects.Selected.Cast<object>()
                    .Concat(Workspace.Markups.Selected)
                    .Concat(Workspace.ClipPlanes.Selected)
                    .ToList();
            }

            var collection = itemOrCollection as IEnumerable;
            return collection != null && !(itemOrCollection is string)
                ? collection.Cast<object>().ToList()
                : new List<object> { itemOrCollection };
        }
    }
}
