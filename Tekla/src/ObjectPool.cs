namespace Tekla
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Simple object pool for light weight objects.
    /// </summary>
    /// <typeparam name="T">The type of the object in the pool.</typeparam>
    public class ObjectPool<T>
    {
        private readonly Func<T> factoryMethod;
        /// <summary>
        /// Items are handed out first in, first out.
        /// </summary>
        private readonly Queue<T> pool = new Queue<T>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectPool&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="factoryMethod">The factory method.</param>
        public ObjectPool(Func<T> factoryMethod)
        {
            if (factoryMethod == null)
            {
                throw new ArgumentNullException("factoryMethod");
            }

            this.factoryMethod = factoryMethod;
        }

        /// <summary>
        /// Gets or sets the maximum capasity of the object pool.
        /// </summary>
        /// <value>The maximum capasity.</value>
        public int MaximumCapasity { get; set; }

        /// <summary>
        /// Adds the specified item to the pool.
        /// </summary>
        /// <param name="item">The item to add.</param>
        public void Add(T item)
        {
            // A MaximumCapasity of zero means there is no limit. When the pool is full, the
            // returned item is dropped and not kept.
            if (this.MaximumCapasity == 0 ||
                this.pool.Count < this.MaximumCapasity)
            {
                this.pool.Enqueue(item);
            }
        }
        
        /// <summary>
        /// Removes this instance.
        /// </summary>
        /// <returns>The first element in the pool or the (new) object made by the factory method if the pool was empty.</returns>
        public T Remove()
        {
            if (this.pool.Count > 0)
            {
                return this.pool.Dequeue();
            }

            // An empty pool never blocks; it creates a new object instead.
            return this.factoryMethod();
        }
    }
}
