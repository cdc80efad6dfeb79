/*
 * A word index over a set of items: each added item is split into words by the supplied delegate,
 * the words are lower-cased, and each word maps to the set of items that contain it. Exact-word
 * lookup reads one set, while prefix, suffix and substring searches scan every indexed word and
 * union the matching sets. The items themselves sit in a separate set that backs Count, Contains
 * and enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.Search
{
    public class FullTextSearchIndex<T>
        : ICollection<T>,
            IFullTextSearch<T>
    {
        public FullTextSearchIndex(Func<T, IEnumerable<string>> getWords)
        {
            if (getWords == null)
            {
                throw new ArgumentNullException("getWords");
            }

            _getWords = getWords;
        }

        public void Clear()
        {
            items.Clear();
            _wordToItems.Clear();
        }

        public void Add(T item)
        {
            // An item already present is ignored, so its words are read only once; to index
            // changed words, remove the item and add it again. Repeated words collapse because
            // each word maps to a HashSet.
            if (items.Add(item))
            {
                foreach (string word in _getWords(item).Select(Normalize))
                {
                    _wordToItems.GetOrAdd(word).Add(item);
                }
            }
        }

        public bool Remove(T item)
        {
            if (items.Remove(item))
            {
                // Removal does not ask for the item's words; it takes the item out of every word's
                // set, so its cost grows with the number of indexed words, and words left with no
                // items stay in Words.
                foreach (HashSet<T> wordItems in _wordToItems.Values)
                {
                    wordItems.Remove(item);
                }

                return true;
            }

            return false;
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

#region Search

        public IEnumerable<T> WhereWordEquals(string word)
        {
            // The lookup runs only when enumeration starts, and items are yielded straight from
            // the internal set, so adding or removing matching items during enumeration makes
            // HashSet throw.
            HashSet<T> items = _wordToItems.GetValueOrDefault(Normalize(word));
            if (items == null)
            {
                yield break;
            }

            foreach (T item in items)
            {
                yield return item;
            }
        }

        public IEnumerable<T> WhereWordBeginsWith(string wordFragment)
        {
            string normalizedWordFragment = Normalize(wordFragment);

            // A HashSet gathers the result so an item matched by several words, e.g. beam and
            // beams for the fragment bea, appears once; the order is unspecified.
            var itemsUnion = new HashSet<T>();
            foreach (var kvp in _wordToItems)
            {
                // StartsWith here and EndsWith below compare using the current culture, while
                // Contains is ordinal.
                if (kvp.Key.StartsWith(normalizedWordFragment))
                {
                    itemsUnion.UnionWith(kvp.Value);
                }
            }

            return itemsUnion;
        }

        public IEnumerable<T> WhereWordEndsWith(string wordFragment)
        {
            string normalizedWordFragment = Normalize(wordFragment);

            var itemsUnion = new HashSet<T>();
            foreach (var kvp in _wordToItems)
            {
                if (kvp.Key.EndsWith(normalizedWordFragment))
                {
                    itemsUnion.UnionWith(kvp.Value);
                }
            }

            return itemsUnion;
        }

        public IEnumerable<T> WhereWordContains(string wordFragment)
        {
            string normalizedWordFragment = Normalize(wordFragment);

            var itemsUnion = new HashSet<T>();
            foreach (var kvp in _wordToItems)
            {
                if (kvp.Key.Contains(normalizedWordFragment))
                {
                    itemsUnion.UnionWith(kvp.Value);
                }
            }

            return itemsUnion;
        }

#endregion

#region Interface Implementations

        void ICollection<T>.CopyTo(
            T[] array,
            int arrayIndex
            )
        {
            items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

#endregion

#region Properties
        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        public IEnumerable<string> Words
        {
            get
            {
                return _wordToItems.Keys;
            }
        }

        bool ICollection<T>.IsReadOnly
        {
            get
            {
                return false;
            }
        }
#endregion

        private readonly Func<T, IEnumerable<string>> _getWords;

        private readonly HashSet<T> items = new HashSet<T>();
        private readonly Dictionary<string, HashSet<T>> _wordToItems = new Dictionary<string, HashSet<T>>();

        private static string Normalize(string word)
        {
            // Lower-casing with the invariant culture makes indexing and every search
            // case-insensitive, e.g. Beam and BEAM both become beam; a null word throws.
            return word.ToLowerInvariant();
        }
    }
}
