/*
 * Contract exposing a bindable object collection plus a parameterless Refresh call.
 */
using Tekla.BIM.Toolkit;

namespace Tekla.Reviewer.ViewModel
{
    public interface IItemsListViewModel
    {
        CollectionBindingSource<object> Items { get; }

        void Refresh();
    }
}
