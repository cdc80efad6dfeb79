namespace Tekla
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Provides various (extension) methods useful for Collection operations.
    /// </summary>
    public static class CollectionExtensions
    {
        #region BitArray helper methods
        /// <summary>
        /// Returns a <see cref="ReadOnlyCollection&lt;T&gt;"/> form the <see cref="IList&lt;T&gt;"/>.
        /// </summary>
        /// <typeparam name="T">The type of the elements.</typeparam>
        /// <param name="instance">The <see cref="IList&lt;T&gt;"/> to convert to read-only collection.</param>
        /// <returns>The <see cref="ReadOnlyCollection&lt;T&gt;"/> that is read-only representation of the <paramref name="instance"/>.</returns>
        /// <remarks>
        /// The collection returned by this method will change if the original list is directly or indirectly altered.
        /// This method doesn't create a snapshot of the list and doesn't protect the collection be casting it back
        /// into a list.
        /// </remarks>
        public static ReadOnlyCollection<T> AsReadOnly<T>(this IList<T> instance)
        {
            return new ReadOnlyCollection<T>(instance);
        }

        /// <summary>
        /// Returns a <see cref="ReadOnlyObservableCollection&lt;T&gt;"/> form the <see cref="ObservableCollection"/>.
        /// </summary>
        /// <typeparam name="T">The type of the elements.</typeparam>
        /// <param name="instance">The <see cref="ObservableCollection"/> to convert to read-only collection.</param>
        /// <returns>The <see cref="ReadOnlyObservableCollection&lt;T&gt;"/> that is read-only representation of the <paramref name="instance"/>.</returns>
        /// <remarks>
        /// The collection returned by this method will change if the original list is directly or indirectly altered.
        /// This method doesn't create a snapshot of the list and doesn't protect the collection be casting it back
        /// into a list.
        /// </remarks>
        public static ReadOnlyObservableCollection<T> AsReadOnly<T>(this ObservableCollection<T> instance)
        {
            return new ReadOnlyObservableCollection<T>(instance);
        }

        /// <summary>
        /// Creates a copy of a BitArray and returns its bytes as a byte array.
        /// </summary>
        /// <param name="bitArray">The BitArray to transpose.</param>
        /// <returns>The byte array representation of the BitArray.</returns>
        public static byte[] ToByteArray(this BitArray bitArray)
        {
            // The length is rounded up to whole bytes; for example, 10 bits give 2 bytes. Bits are
            // packed with the lowest index in the lowest bit.
            var array = new byte[(bitArray.Length + 7) / 8];
            bitArray.CopyTo(array, 0);

            return array;
        }

        /// <summary>
        /// Transposes a byte array into a BitArray of same length.
        /// </summary>
        /// <param name="array">The array to transpose.</param>
        /// <returns>The BitArray containing the bits of byte array.</returns>
        public static BitArray ToBitArray(this byte[] array)
        {
            return new BitArray(array);
        }
        #endregion

        #region Stack<T> helper methods
        /// <summary>
        /// Trims this <see cref="Stack&lt;T&gt;"/> so that it keeps the number of items defined with the <paramref name="maximumCount"/>.
        /// </summary>
        /// <typeparam name="T">The type of the element.</typeparam>
        /// <param name="stack">The stack to trim.</param>
        /// <param name="maximumCount">The number of elements that will be available from the <paramref name="stack"/> after the operation. <paramref name="stack"/> will empty if <paramref name="maximumCount"/> is negative.</param>
        /// <remarks>
        /// The elements will be kept in order.
        /// </remarks>
        public static void Trim<T>(this Stack<T> stack, int maximumCount)
        {
            if (maximumCount > 0)
            {
                if (stack.Count > maximumCount)
                {
                    // Popping up to maximumCount items into a second stack and then pushing them
                    // back keeps the top items in their original order, and the bottom items are
                    // dropped.
                    var elementsToKeep = new Stack<T>();
                    while (stack.Count > 0 && elementsToKeep.Count < maximumCount)
                    {
                        elementsToKeep.Push(stack.Pop());
                    }

                    stack.Clear();

                    while (elementsToKeep.Count > 0)
                    {
                        stack.Push(elementsToKeep.Pop());
                    }
                }
            }
            else
            {
                // A maximumCount of zero or less empties the stack.
                stack.Clear();
            }
        }

        /// <summary>
        /// Pops the topmost elements of <paramref name="stack"/>.
        /// </summary>
        /// <typeparam name="T">The type of the elements of <paramref name="stack"/>.</typeparam>
        /// <param name="stack">The stack to pop from.</param>
        /// <param name="count">The number of elements to pop.</param>
        public static void Discard<T>(this Stack<T> stack, int count)
        {
            // This stops early when the stack runs out, so a count larger than the stack just
            // empties it without throwing.
            for (int i = 0; i < count && stack.Count > 0; i++)
            {
                stack.Pop();
            }
        }
        #endregion

        #region IDictionary helper methods

        /// <summary>
        /// Attempts to remove the value associated with the key using <see cref="IDictionary{TKey,TValue}.Remove"/> routine.
        /// </summary>
        /// <typeparam name="TKey">The key type of the dictionary.</typeparam>
        /// <typeparam name="TValue">The value type of the dictionary.</typeparam>
        /// <param name="dictionary">The non-<see langword="null"/> source dictionary.</param>
        /// <param name="key">The key value.</param>
        /// <param name="removedValue">The value which was previously added or <see langword="null"/>.</param>
        /// <returns><see langword="true"/> if a value has been successfully removed within the specified key; otherwise, <see langword="false"/>.</returns>
        public static bool TryRemove<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out TValue removedValue)
        {
            // On failure removedValue is default(TValue).
            return dictionary.TryGetValue(key, out removedValue)
                && dictionary.Remove(key);
        }

        /// <summary>
        /// Attempts to adds the specified key and value to the IDictionary and returns true if success; otherwise, false.
        /// </summary>
        /// <typeparam name="TKey">The key type of the dictionary.</typeparam>
        /// <typeparam name="TValue">The value type of the dictionary.</typeparam>
        /// <param name="dictionary">The non-<see langword="null"/> source dictionary.</param>
        /// <param name="key">The key value.</param>
        /// <param name="value">The value that is connected with the key.</param>
        /// <returns>
        /// <see langword="true"/> if a new item was added with the key; otherwise <see langword="false"/>.
        /// </returns>
        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key))
            {
                return false;
            }

            // The check and the add are separate calls, so the pair is not atomic if the
            // dictionary is shared across threads.
            dictionary.Add(key, value);

            return true;
        }

        /// <summary>
        /// Attempts to adds the specified key and value to the IDictionary and returns true if success; otherwise, false.
        /// </summary>
        /// <typeparam name="TKey">The key type of the dictionary.</typeparam>
        /// <typeparam name="TValue">The value type of the dictionary.</typeparam>
        /// <param name="dictionary">The non-<see langword="null"/> source dictionary.</param>
        /// <param name="key">The key value.</param>
        /// <param name="valueFactory">The factory that creates the value from a key when value is not found.</param>
        /// <returns>
        /// <see langword="true"/> if a new item was added with the key; otherwise <see langword="false"/>.
        /// </returns>
        /// <remarks>
        /// This method calls the value factory only once and only if the key is really added to the dictionary.
        /// </remarks>
        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
        {
            if (dictionary.ContainsKey(key))
            {
                return false;
            }

            dictionary.Add(key, valueFactory(key));

            return true;
        }

        /// <summary>
        /// Gets the value in the dictionary if found or the value from the factory method to the given key, if key is not found.
        /// </summary>
        /// <typeparam name="TKey">The key type of the dictionary.</typeparam>
        /// <typeparam name="TValue">The value type of the dictionary.</typeparam>
        /// <param name="dictionary">The non-<see langword="null"/> source dictionary.</param>
        /// <param name="key">The key to get the value.</param>
        /// <param name="valueFactory">The factory method to create the value if it does not exist in the source dictionary.</param>
        /// <returns>The value in the dictionary or the value made by the factory method.</returns>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            if (valueFactory == null)
            {
                throw new ArgumentNullException("valueFactory");
            }

            TValue value;
            // A null key skips the lookup and goes straight to the factory. The value the factory
            // creates is not stored.
            if (key != null && dictionary.TryGetValue(key, out value))
            {
                return value;
            }

            return valueFactory(key);
        }

        /// <summary>
        /// Gets an existing <typeparamref name="TValue"/> corresponding to <paramref name="key"/> or creates a new one and adds it, if <paramref name="instance"/> does not contain the value.
        /// </summary>
        /// <typeparam name="TKey">The key type of the dictionary.</typeparam>
        /// <typeparam name="TValue">The value type of the dictionary.</typeparam>
        /// <param name="instance">The source dictionary.</param>
        /// <param name="key">The key value.</param>
        /// <returns><typeparamref name="TValue"/> corresponding to key.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> instance, TKey key)
            where TValue : new()
        {
            TValue value;
            if (!instance.TryGetValue(key, out value))
            {
                // The new value is added and also returned, so the next call with this key returns
                // the same instance.
                instance.Add(key, value = new TValue());
            }

            return value;
        }

        /// <summary>
        /// Gets an existing <typeparamref name="TValue"/> corresponding to <paramref name="key"/> or creates a new one and adds it, if <paramref name="instance"/> does not contain the value.
        /// </summary>
        /// <typeparam name="TKey">The key type of the dictionary.</typeparam>
        /// <typeparam name="TValue">The value type of the dictionary.</typeparam>
        /// <param name="instance">The source dictionary.</param>
        /// <param name="key">The key value.</param>
        /// <param name="valueFactory">The value factory.</param>
        /// <returns><typeparamref name="TValue"/> corresponding to key.</returns>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> instance, TKey key, Func<TKey, TValue> valueFactory)
        {
            TValue value;
            if (!instance.TryGetValue(key, out value))
            {
                instance.Add(key, value = valueFactory(key));
            }

            return value;
        }

        /// <summary>
        /// A safe way to get data from the collection.
        /// </summary>
        /// <typeparam name="TKey">The key type of the dictionary.</typeparam>
        /// <typeparam name="TValue">The value type of the dictionary.</typeparam>
        /// <param name="instance">The dictionary to look in.</param>
        /// <param name="key">The key to look for. </param>
        /// <returns>The found value or the <see langword="default"/> value for <typeparamref name="TValue"/>.</returns>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> instance, TKey key)
        {
            TValue value;
            // A null key returns the default instead of letting TryGetValue throw.
            if (key != null && instance.TryGetValue(key, out value))
            {
                return value;
            }

            return default(TValue);
        }

        /// <summary>
        /// A safe way to get data from the collection.
        /// </summary>
        /// <typeparam name="TKey">The key type of the dictionary.</typeparam>
        /// <typeparam name="TValue">The value type of the dictionary.</typeparam>
        /// <param name="instance">The dictionary to look in.</param>
        /// <param name="key">The key to look for. </param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The found value or the <paramref name="defaultValue"/>.</returns>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> instance, TKey key, TValue defaultValue)
        {
            TValue value;
            if (key != null && instance.TryGetValue(key, out value))
            {
                return value;
            }

            return defaultValue;
        }
        #endregion

        #region ICollection<T> helper methods

        #region non-generic IList helpers

        /// <summary>
        /// Adds the values to the target non-generic <see cref="IList"/>.
        /// </summary>
        /// <param name="target">The non-<see langword="null"/> target list.</param>
        /// <param name="source">The non-<see langword="null"/> source values.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddRange(this IList target, IEnumerable<object> source)
        {
            // A List<object> takes the faster bulk AddRange path; any other IList adds the items
            // one at a time.
            var genericList = target as List<object>;
            if (genericList != null)
            {
                genericList.AddRange(source);
                return;
            }

            foreach (var value in source)
            {
                target.Add(value);
            }
        }
        #endregion

        #region Generic ICollection helpers

        /// <summary>
        /// Consumes the contents of the <see cref="ICollection{T}"/>.
        /// </summary>
        /// <typeparam name="T">The type in the collection.</typeparam>
        /// <param name="collection">The collection to consume in array.</param>
        /// <returns>The items that were in the collection.</returns>
        /// <remarks>
        /// The collection will be empty after this method.
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] Consume<T>(this ICollection<T> collection)
        {
            // The items are copied before Clear, so the returned array survives the clearing.
            T[] items = collection.ToArray();

            collection.Clear();
            return items;
        }
        #endregion

        #region Generic IEnumerable to hashset Helpers

        /// <summary>
        /// Crates a new hashset based on the values <paramref name="source"/>.
        /// </summary>
        /// <typeparam name="TTarget">The target type in the hashset.</typeparam>
        /// <param name="source">The source to create hashset from.</param>
        /// <returns>New hashset.</returns>
        public static ISet<TTarget> ToHashSet<TTarget>(this IEnumerable<TTarget> source)
        {
            return new HashSet<TTarget>(source);
        }

        /// <summary>
        /// Crates a new hashset based on the values <paramref name="source"/>.
        /// </summary>
        /// <typeparam name="TSource">The source type in the hashset.</typeparam>
        /// <param name="source">The source to create hashset from.</param>
        /// <param name="comparer">The comparer to use when creating the hashset.</param>
        /// <returns>New hashset.</returns>
        public static HashSet<TSource> ToHashSet<TSource>(this IEnumerable<TSource> source, IEqualityComparer<TSource> comparer)
        {
            return new HashSet<TSource>(source, comparer);
        }
        #endregion

        #region IList helper methods

        /// <summary>
        /// Inserts the <paramref name="itemToInsert"/> before <paramref name="target"/> in the <paramref name="list"/>.
        /// </summary>
        /// <typeparam name="T">The type of the list item.</typeparam>
        /// <param name="list">The list to insert item in.</param>
        /// <param name="itemToInsert">The item to insert to the list.</param>
        /// <param name="target">The target item where to insert the <paramref name="itemToInsert"/> before.</param>
        public static void InsertBefore<T>(this IList<T> list, T itemToInsert, T target)
        {
            // When the target is missing, IndexOf returns -1, which is raised to 0, so the item
            // goes at the front.
            var index = Math.Max(0, list.IndexOf(target));
            list.Insert(index, itemToInsert);
        }

        /// <summary>
        /// Inserts the <paramref name="itemToInsert"/> after <paramref name="target"/> in the <paramref name="list"/>.
        /// </summary>
        /// <typeparam name="T">The type of the list item.</typeparam>
        /// <param name="list">The list to insert item in.</param>
        /// <param name="itemToInsert">The item to insert to the list.</param>
        /// <param name="target">The target item where to insert the <paramref name="itemToInsert"/> after.</param>
        public static void InsertAfter<T>(this IList<T> list, T itemToInsert, T target)
        {
            var index = list.IndexOf(target);
            if (index >= 0)
            {
                list.Insert(index + 1, itemToInsert);
            }
            else
            {
                // When the target is missing, the item goes at the end, which mirrors InsertBefore
                // putting it at the front.
                list.Add(itemToInsert);
            }
        }
        #endregion

        #region IEnumerable Helpers

        /// <summary>
        /// Enumerates the given collection and invokes the <see cref="Action{T}"/> with
        /// each instance.
        /// </summary>
        /// <typeparam name="T">The type of the collection item.</typeparam>
        /// <param name="collection">The collection to invoke the given action with.</param>
        /// <param name="action">The action to invoke.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            foreach (T instance in collection)
            {
                action(instance);
            }
        }
        #endregion
        #endregion
    }
}
