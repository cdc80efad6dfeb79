/*
 * Checks Table, which keys each value by a function of that value, and ObservableBasket, whose
 * change event fires only when its contents really change.
 */
using System;
using Tekla.Collections;
using Tekla.ObservableCollections;
using Xunit;

namespace Tekla.Tests
{
    public class CollectionTests
    {
        [Fact]
        public void TableKeepsTheFirstValueOfAKeyAndRemovesByKey()
        {
            // Keys are string lengths, so "ab" and "cd" share key 2 and the second Add is refused.
            var table = new Table<int, string>(s => s.Length);

            Assert.True(table.Add("ab"));
            Assert.False(table.Add("cd"));
            Assert.Equal("ab", table[2]);
            Assert.Equal("xyz", table.GetOrAdd(3, k => "xyz"));

            // Removing by value goes through the key: "zz" has length 2, so it removes "ab".
            Assert.True(table.Remove("zz"));
            Assert.False(table.ContainsKey(2));
            Assert.Throws<ArgumentException>(() => table.Replace(new[] { "a", "b" }));
        }

        [Fact]
        public void ObservableBasketRaisesOnlyRealChanges()
        {
            var basket = new ObservableBasket<int>(new[] { 1, 2 });
            var raised = 0;
            basket.CollectionModified += (s, e) => raised++;

            Assert.False(basket.Add(1));
            Assert.True(basket.Add(3));
            Assert.Equal(1, raised);

            CollectionModifiedEventArgs<int> last = null;
            basket.CollectionModified += (s, e) => last = e;
            // Going from {1, 2, 3} to {3, 4} adds 4 and removes 1 and 2; 3 is left untouched.
            basket.Replace(new[] { 3, 4 });
            Assert.Equal(new[] { 4 }, last.Added);
            Assert.Equal(new[] { 1, 2 }, last.Removed);
        }
    }
}
