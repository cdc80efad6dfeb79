/*
 * An ObservableCollection that refuses duplicates while keeping order: inserting an item that is
 * already present is skipped, with no event.
 */
namespace Tekla.WPF
{
    using System.Collections.ObjectModel;
    using System.Diagnostics;

    [DebuggerDisplay("Count = {Count}")]
    public class ObservableOrderedSet<TItem> : ObservableCollection<TItem>, IObservableCollection<TItem>
    {
        protected override void SetItem(int index, TItem item)
        {
            // A slot may take a new item, or the equal item already stored there.
            if (!Contains(item) || this[index].Equals(item))
            {
                base.SetItem(index, item);
            }
        }

        protected override void InsertItem(int index, TItem item)
        {
            if (!Contains(item))
            {
                base.InsertItem(index, item);
            }
        }
    }
}
