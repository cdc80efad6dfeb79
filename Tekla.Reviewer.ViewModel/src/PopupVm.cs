using System;
using System.Collections.Generic;
using System.Linq;

using Tekla.BIM.Toolkit;

namespace Tekla.Reviewer.ViewModel
{
    /// <summary>
    /// Base class for view models that show a lists
    /// of items in a popup.
    /// </summary>
    /// <typeparam name="T">Item type.</typeparam>
    public class PopupVM<T> : BindingSource
    {
        #region public constants

        /// <summary>
        /// Max items to include in <see cref="ItemsTrimmed"/>.
        /// </summary>
        public const int MaxItems = 5;

        #endregion

        #region members

        /// <summary>
        /// A value indicating whether to show the popup.
        /// </summary>
        private bool _showItems;

        /// <summary>
        /// Items to show.
        /// </summary>
        private readonly IEnumerable<T> _items;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupVM{T}"/> class.
        /// </summary>
        /// <param name="items">Items to show.</param>
        /// <exception cref="ArgumentNullException"><paramref name="items"/> is null.</exception>
        public PopupVM(IEnumerable<T> items)
        {
            // Only null is rejected; an empty sequence is allowed and yields an empty popup.
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // The sequence is stored without copying, so later changes to the source show through
            // and lazy queries are enumerated again on each read.
            _items = items;
        }

        /// <summary>
        /// Gets items.
        /// </summary>
        public IEnumerable<T> Items { get { return _items; } }

        /// <summary>
        /// Gets items trimmed to <see cref="MaxItems"/>.
        /// </summary>
        public IEnumerable<T> ItemsTrimmed { get { return _items.Take(MaxItems); } }

        /// <summary>
        /// Gets or sets a value indicating whether to show the popup.
        /// </summary>
        public bool ShowItems
        {
            get
            {
                return _showItems;
            }
            set
            {
                // Notifies only when the value changes, which avoids redundant binding updates.
                if (value != _showItems)
                {
                    _showItems = value;
                    RaisePropertyChanged("ShowItems");
                }
            }
        }
    }
}
