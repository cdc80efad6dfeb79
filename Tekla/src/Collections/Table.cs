namespace Tekla.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents a collection of objects with optimized lookup based on key.
    /// </summary>
    /// <typeparam name="TKey">The type of the key of the value. The key of the value is specified by the keySelector.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    /// <remarks>
    /// <para>
    /// This collection is mutable and has an optimized access to an item by its key.
    /// </para>
    /// <para>
    /// Note that the key provider allows two different collection items to have exactly the same key.
    /// The Add methods will not add items with the key that is already added to the collection.
    /// </para>
    /// </remarks>
    /// <example>
    /// The following code example creates a Cat table, where the key is the number of the legs of the cat.
    /// <code>
    /// Table&lt;int, Cat&gt; table = new Table&lt;int, Cat&gt;(e => e.NumberOfLegs);
    /// </code>
    /// </example>
    public class Table<TKey, TValue> : ITable<TKey, TValue>, ICollection<TValue>
    {
        /// <summary>
        /// Each value is stored under the key its selector gives it, so two values with the same
        /// key cannot both be held.
        /// </summary>
        private readonly Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();
        private readonly Func<TValue, TKey> keySelector;

        /// <summary>
        /// Initializes a new instance of the <see cref="Table&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        /// <param name="keySelector">Provides the key for a item of type TValue.</param>
        public Table(Func<TValue, TKey> keySelector)
        {
            if (keySelector == null)
            {
                throw new ArgumentNullException("keySelector");
            }

            this.keySelector = keySelector;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Table&lt;TKey, TValue&gt;"/> class f using the specified factory method and the array of values.
        /// </summary>
        /// <param name="keySelector">Provides the key for a item of type TValue.</param>
        /// <param name="values">The initial values of the collection.</param>
        public Table(Func<TValue, TKey> keySelector, TValue[] values)
            : this(keySelector)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }

            this.Add(values);
        }

        #region ICollection<TValue> members
        /// <summary>
        /// Removes all elements from the collection.
        /// </summary>
        public virtual void Clear()
        {
            this.dictionary.Clear();
        }

        /// <summary>
        /// Adds a value to the table.
        /// </summary>
        /// <param name="value">The element to add to the collection. Must not be null.</param>
        /// <returns><see langword="true"/> if the value was added; otherwise, <see langword="false"/>.</returns>
        /// <remarks>
        /// If two items have the same key the added item will not be added.
        /// </remarks>
        public virtual bool Add(TValue value)
        {
            // A value whose key is already present is rejected, and the existing value is kept.
            return this.dictionary.TryAdd(this.KeyOf(value), value);
        }

        /// <summary>
        /// Explicit implementation of ICollection.Add, which silently drops duplicates because the
        /// interface returns void.
        /// </summary>
        void ICollection<TValue>.Add(TValue value)
        {
            this.Add(value);
        }

        /// <summary>
        /// Adds the specified values to the table.
        /// </summary>
        /// <param name="values">The values to add to the table.</param>
        /// <remarks>
        /// If two items have the same key the later added item will not be added.
        /// </remarks>
        public virtual void Add(TValue[] values)
        {
            foreach (var value in values)
            {
                this.dictionary.TryAdd(this.KeyOf(value), value);
            }
        }

        /// <summary>
        /// Removes the specified element from the table.
        /// </summary>
        /// <param name="value">The table item to remove.</param>
        /// <returns><see langword="false"/> if the element was not found from the table.</returns>
        public virtual bool Remove(TValue value)
        {
            // Removal goes by key, so any value with the same key is removed, even if it is not
            // this exact instance.
            return this.dictionary.Remove(this.KeyOf(value));
        }

        /// <summary>
        /// Removes the specified elements from the table.
        /// </summary>
        /// <param name="values">Table elements to remove.</param>
        public virtual void Remove(TValue[] values)
        {
            foreach (TValue value in values)
            {
                this.dictionary.Remove(this.KeyOf(value));
            }
        }

        /// <summary>
        /// Replaces the current values in the collection.
        /// </summary>
        /// <param name="values">The changed table.</param>
        /// <remarks>
        /// This method should be used to replace the existing values if a majority of
        /// existing values are replaced or the collection is modified between accesses.
        /// </remarks>
        public virtual void Replace(TValue[] values)
        {
            // Unlike Add, this uses Dictionary.Add, so a duplicate key in values throws. The table
            // has already been cleared by then and keeps only the values before the duplicate.
            this.dictionary.Clear();
            foreach (var value in values)
            {
                this.dictionary.Add(this.KeyOf(value), value);
            }
        }

        /// <summary>
        /// Determines whether the table contains a specified element.
        /// </summary>
        /// <param name="value">The element to locate in the table.</param>
        /// <returns><see langword="true"/> if the table contains the specified element; otherwise, <see langword="false"/>.</returns>
        public virtual bool Contains(TValue value)
        {
            // This is a linear scan over the values using their equality, not a lookup by key.
            return this.dictionary.ContainsValue(value);
        }

        /// <summary>
        /// Determines whether the table contains a specified key.
        /// </summary>
        /// <param name="key">The key to locate in the dictionary.</param>
        /// <returns><see langword="true"/> if the table contains an element with the specified key; otherwise, <see langword="false"/>.</returns>
        public virtual bool ContainsKey(TKey key)
        {
            return this.dictionary.ContainsKey(key);
        }

        /// <summary>
        /// Gets the table element that has the specified key.
        /// </summary>
        /// <param name="key">The key of the item to get.</param>
        /// <param name="value">When this method returns, contains the table element that has the specified key, if the key is found; otherwise, null. This parameter is passed uninitialized.</param>
        /// <returns><see langword="true"/> if the collection contains an element with the specified key; otherwise, <see langword="false"/>.</returns>
        public virtual bool TryGetValue(TKey key, out TValue value)
        {
            return this.dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Copies the elements of the table to an array, starting at the array index.
        /// </summary>
        /// <param name="array">Destination array.</param>
        /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
        public virtual void CopyTo(TValue[] array, int arrayIndex)
        {
            this.dictionary.Values.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        /// <remarks>
        /// The returned enumerator does not support altering the collection during enumeration.
        /// </remarks>
        public virtual IEnumerator<TValue> GetEnumerator()
        {
            // The enumeration order is whatever order the dictionary gives, not necessarily the
            // order of insertion.
            return this.dictionary.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion

        #region IRepository<TKey,TValue> members
        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <param name="key">The key of the value to get.</param>
        /// <returns>The value of the key.</returns>
        public virtual TValue this[TKey key]
        {
            // A missing key throws KeyNotFoundException.
            get { return this.dictionary[key]; }
        }
        #endregion

        #region ITable<TKey,TValue> members
        /// <summary>
        /// Gets the number of elements contained in the table.
        /// </summary>
        /// <returns>The number of elements contained in the Collection.</returns>
        public virtual int Count
        {
            get { return this.dictionary.Count; }
        }

        /// <summary>
        /// Gets an enumeration of the keys in the dictionary.
        /// </summary>
        /// <returns>An enumeration of the keys in the dictionary.</returns>
        public virtual IEnumerable<TKey> Keys
        {
            get { return this.dictionary.Keys; }
        }
        #endregion

        /// <summary>
        /// Gets the key of the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The key of the value.</returns>
        protected TKey KeyOf(TValue value)
        {
            // The selector is called every time a key is needed, so it must return the same key
            // for a value for as long as that value is in the table.
            return this.keySelector(value);
        }

        bool ICollection<TValue>.IsReadOnly
        {
            [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes", Justification = "It's actually writable.")]
            get { return false; }
        }
    }
}
