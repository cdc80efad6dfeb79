/*
 * Checks that ObservableSet raises a single Reset for a bulk change and nothing when the items
 * stay the same, and that it reports a Count change only when the count changes.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Xunit;

namespace Tekla.WPF.Tests
{
    public class ObservableSetTests
    {
        [Fact]
        public void BulkChangesAreReportedOnlyWhenTheItemsChange()
        {
            var set = new ObservableSet<int>(new[] { 1, 2 });
            var resets = 0;
            var countChanges = 0;
            set.CollectionChanged += (s, e) => Assert.Equal(NotifyCollectionChangedAction.Reset, e.Action);
            set.CollectionChanged += (s, e) => resets++;
            set.PropertyChanged += (s, e) => countChanges++;

            set.AddRange(new[] { 1, 2 });
            Assert.Equal(0, resets);
            Assert.Equal(0, countChanges);

            set.AddRange(new[] { 3, 4 });
            Assert.Equal(1, resets);
            Assert.Equal(1, countChanges);

            // {1, 2, 3, 4} against {4, 5} gives {1, 2, 3, 5}: the items change, which raises a
            // Reset, but the count stays 4, so PropertyChanged does not fire.
            set.SymmetricExceptWith(new[] { 4, 5 });
            Assert.Equal(new[] { 1, 2, 3, 5 }, new SortedSet<int>(set));
            Assert.Equal(2, resets);
            Assert.Equal(1, countChanges);
        }
    }
}
