namespace Tekla.WPF
{
   using System.Collections;
   using System.Collections.Generic;
   using System.Collections.Specialized;
   using System.ComponentModel;

   /// <summary>
   /// Combines set semantics with collection and property change notifications for binding.
   /// </summary>
   public interface IObservableSet<T> : ISet<T>, IObservableCollection<T>, INotifyCollectionChanged, INotifyPropertyChanged
   {
      /// <summary>
      /// IntersectUnion this set with the specified collection.
      /// </summary>
      /// <param name="other">The collection to compare to the current set.</param>
      void IntersectUnionWith(IEnumerable<T> other);
   }
}
