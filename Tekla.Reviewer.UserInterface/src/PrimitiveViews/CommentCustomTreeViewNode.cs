/*
 * Tree node for a comment that keeps no selection or highlight state of its own. It reads both
 * flags from its parent when that parent is bound to a Note, and pushes a true value up to that
 * parent. Enumeration yields the bound item followed by the child nodes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.UserInterface.Contracts;

namespace Tekla.Reviewer.UserInterface.PrimitiveViews
{
    public class CommentCustomTreeViewNode : ICustomTreeViewNode
    {
        /// <summary>
        /// Parent is assigned before the flag setters run, so the two false assignments already see
        /// the parent, and a false value never clears the parent's flags. A null children argument
        /// gives an empty collection; otherwise the nodes are copied into a new collection.
        /// </summary>
        public CommentCustomTreeViewNode(object item, IEnumerable<ICustomTreeViewNode> children, ICustomTreeViewNode parent = null)
        {
            Parent = parent;
            BindedItem = item;
            ItemIsSelected = false;
            ItemIsHighlighted = false;
            Children = children == null
                ? new ObservableCollection<ICustomTreeViewNode>()
                : new ObservableCollection<ICustomTreeViewNode>(children);
        }

        /// <summary>
        /// Yields the bound item first and then each child node itself, not the child's bound item,
        /// so a node with two children yields three objects.
        /// </summary>
        public IEnumerator<object> GetEnumerator()
        {            
            yield return BindedItem;
            foreach (var child in Children)
            {
                yield return child;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region Implementation of ICustomTreeViewNode

        public ObservableCollection<ICustomTreeViewNode> Children { get; set; }

        public object BindedItem { get; set; }

        public ICustomTreeViewNode Parent { get; set; }

        /// <summary>
        /// With no parent, or with a parent bound to something other than a Note, this reads false
        /// and setting it does nothing, not even raising the event.
        /// </summary>
        public bool ItemIsHighlighted
        {
            get
            {
                return Parent != null &&
                       Parent.BindedItem is Note &&
                       Parent.ItemIsHighlighted;
            }
            set
            {
                if (Parent != null &&
                    Parent.BindedItem is Note)
                {
                    // Only true is pushed up. Setting false leaves the parent highlighted, so the
                    // getter keeps returning true until the parent itself is cleared.
                    if (value)
                    {
                        Parent.ItemIsHighlighted = true;
                    }
                    // Raised for both values, so a view bound here follows the parent's flag.
                    PropertyChanged.Raise(this, "ItemIsHighlighted");
                }
            }
        }

        public bool ItemIsSelected
        {
            get
            {
                return Parent != null &&
                       Parent.BindedItem is Note &&
                       Parent.ItemIsSelected;
            }
            set
            {
                if (Parent != null &&
                    Parent.BindedItem is Note)
                {
                    // As with highlighting, false is not passed on, and the getter keeps following
                    // the parent's flag.
                    if (value)
                    {
                        Parent.ItemIsSelected = true;
                    }
                    PropertyChanged.Raise(this, "ItemIsSelected");
                }
            }
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
