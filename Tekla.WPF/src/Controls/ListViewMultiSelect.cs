using System.Collections;
using System.Windows.Controls;

namespace Tekla.WPF.Controls
{
    /// <summary>
    /// A list view whose selection can be set from a collection in one step.
    /// </summary>
    public class ListViewMultiSelect : ListView
    {
        /// <summary>
        /// Selects the given items, which must be items of this list; needs a multiple selection mode.
        /// </summary>
        public void SelectMultipleItems(IEnumerable items)
        {
            SetSelectedItems(items);
        }
    }
}
