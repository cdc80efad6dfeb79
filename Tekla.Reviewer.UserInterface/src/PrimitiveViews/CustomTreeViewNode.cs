/*
 * Tree node that keeps its own selection and highlight flags in private fields and raises
 * PropertyChanged only when a flag actually changes. Parent is stored but never read here, and
 * enumeration yields the bound item followed by the child nodes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Tekla.Reviewer.UserInterface.Contracts;

namespace Tekla.Reviewer.UserInterface.PrimitiveViews
{
    public class CustomTreeViewNode : ICustomTreeViewNode
    {
        private bool _itemIsSelected;
        private bool _itemIsHighlighted;

        /// <summary>
        /// Both fields already hold false, so the two false assignments change nothing and raise no
        /// event. A null children argument gives an empty collection; otherwise the nodes are
        /// copied into a new one.
        /// </summary>
        public CustomTreeViewNode(object item, IEnumerable<ICustomTreeViewNode> children, ICustomTreeViewNode parent = null)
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
        /// Yields BindedItem first, then each element of Children in order, so an empty Children
        /// yields only the bound item.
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

        public bool ItemIsHighlighted
        {
            get { return _itemIsHighlighted; }
            set
            {
                // Setting the current value again, such as true over true, raises nothing.
                if (_itemIsHighlighted != value)
                {
                    _itemIsHighlighted = value;
                    PropertyChanged.Raise(this, "ItemIsHighlighted");
                }
            }
        }

        public bool ItemIsSelected
        {
            get { return _itemIsSelected; }
            set
            {
                if (_itemIsSelected != value)
                {
                    _itemIsSelected = value;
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
