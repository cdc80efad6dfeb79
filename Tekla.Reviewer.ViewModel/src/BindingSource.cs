using System.Collections;
using System.Collections.Generic;
using Tekla.BIM.Toolkit;

namespace Tekla.Reviewer.ViewModel
{
    /// <summary>
    ///   <para>
    ///     A typestrong binding source as a handy way to define ways to bind against some
    ///     specific collection of items. These are useful when implemented as a part, while
    ///     simple, can be constructed to listen and know when to invalidate their cached results
    ///     to facilitate other parts. Take the example of implementing a type string binding source
    ///     that returns all signs that have a reinforcing bar. It can listen for changes in annotations
    ///     view changes or opening or other such events and know when to discard cache.
    ///   </para>
    /// </summary>
    /// <typeparam name="T">Type string implementation</typeparam>
    /// <seealso cref="BindingSource{T}"/>
    /// <example>
    ///   <code>
    ///     [Export(typeof(SelectedMarksManager))]
    ///     public class ActiveSignsSource : BindingSource&lt;Sign&gt;
    ///     { 
    ///       protected override IEnumerable&lt;Sign&gt; GetItems()
    ///       { 
    ///          return Model.Marks.Where(p =&gt; p.IsActive);
    ///       }
    ///     }
    ///   </code>
    /// </example>
    public abstract class BindingSource<T> : BindingSource, IEnumerable<T>
    {
        /// <summary>
        /// Called afresh on each enumeration, so any caching of results is left to the subclass.
        /// </summary>
        protected abstract IEnumerable<T> GetItems();

        #region Interfaces

        /// <summary>
        /// Both enumerators go through GetItems, so the typed and untyped views always list the
        /// same items.
        /// </summary>
        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return this.GetItems().GetEnumerator();
        }

        /// <summary>
        /// Hides the base GetEnumerator so binding to this object enumerates GetItems.
        /// </summary>
        public new IEnumerator GetEnumerator()
        {
            return this.GetItems().GetEnumerator();
        }

        #endregion
    }
}
