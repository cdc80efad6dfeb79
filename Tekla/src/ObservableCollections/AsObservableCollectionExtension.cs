/*
 * Returns a read-only observable copy that follows an observable sequence: the copy is filled from
 * the source, then each CollectionModified event replays its change on the copy.
 */
using System.Collections.ObjectModel;

namespace Tekla.ObservableCollections
{
    static public class AsObservableCollectionExtension
    {
        static public ReadOnlyObservableCollection<TElement> AsObservableCollection<TElement>(
            this IObservableEnumerable<TElement> source
            )
        {
            var collection = new ObservableCollection<TElement>(source);

            // keep it in sync
            source.CollectionModified += (s, e) =>
                {
                    // Removals run before additions, and every added item is appended at the end.
                    foreach (var removed in e.Removed)
                    {
                        collection.Remove(removed);
                    }

                    foreach (var added in e.Added)
                    {
                        collection.Add(added);
                    }
                };

            return collection.AsReadOnly();
        }
    }
}
