/*
 * Describes an enumerable tree node with a bound item, a parent link, observable children, and
 * highlight and selection flags.
 */
namespace Tekla.Reviewer.UserInterface.Contracts
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public interface ICustomTreeViewNode : IEnumerable<object>
    {
        ObservableCollection<ICustomTreeViewNode> Children { get; set; }

        object BindedItem { get; set; }

        ICustomTreeViewNode Parent { get; set; }

        bool ItemIsHighlighted { get; set; }

        bool ItemIsSelected { get; set; }
    }
}
