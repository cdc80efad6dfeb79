/*
 * Checks the undo model of UndoableList and UndoableObservableTable: Save records the current
 * state as an undo step before a change, Undo and Redo move between saved states, and the history
 * can be trimmed or partly discarded.
 */
using System;
using System.Linq;
using Tekla.ObservableCollections;
using Tekla.Undo;
using Xunit;

namespace Tekla.Tests
{
    public class UndoTests
    {
        [Fact]
        public void UndoRestoresSavedStateAndRedoReappliesTheChange()
        {
            var list = new UndoableList<string> { "a" };
            list.Save();
            list.Add("b");

            list.Undo();
            Assert.Equal(new[] { "a" }, list);
            Assert.True(list.CanRedo);

            list.Redo();
            Assert.Equal(new[] { "a", "b" }, list);
        }

        [Fact]
        public void SavingDropsRedoStepsAndUndoWithoutHistoryThrows()
        {
            var list = new UndoableList<int>();
            // With nothing saved there is no step to undo, so Undo throws.
            Assert.Throws<InvalidOperationException>(() => list.Undo());

            list.Save();
            list.Add(1);
            list.Undo();
            // Saving after an undo starts a new branch, so the redo step is dropped.
            list.Save();

            Assert.False(list.CanRedo);
            Assert.Throws<InvalidOperationException>(() => list.Redo());
        }

        [Fact]
        public void TrimKeepsTheNewestStepsAndDiscardDropsThemFromTheTop()
        {
            var list = new UndoableList<int>();
            // Three saves record the states [], [1] and [1, 2]; trimming to 2 keeps the two
            // newest, so two undos reach [1] and go no further.
            for (var i = 1; i <= 3; i++) { list.Save(); list.Add(i); }

            list.TrimUndoHistory(2);
            list.Undo();
            list.Undo();
            Assert.Equal(new[] { 1 }, list);
            Assert.False(list.CanUndo);

            // After this call one Redo goes from [1] straight to [1, 2, 3], so the step that
            // restored [1, 2] is gone.
            list.DiscardUndoHistory(0, 1);
            list.Redo();
            Assert.Equal(new[] { 1, 2, 3 }, list);
            Assert.False(list.CanRedo);
        }

        [Fact]
        public void UndoableObservableTableReportsTheRestoredDifference()
        {
            var table = new UndoableObservableTable<int, string>(s => s.Length, new[] { "a" });
            table.Save();
            table.Add(new[] { "bb", "ccc" });

            CollectionModifiedEventArgs<string> modified = null;
            var changed = new System.Collections.Generic.List<string>();
            table.CollectionModified += (s, e) => modified = e;
            table.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            table.Undo();

            Assert.Equal(new[] { "a" }, table.ToArray());
            Assert.Empty(modified.Added);
            Assert.Equal(new[] { "bb", "ccc" }, modified.Removed.OrderBy(v => v));
            // Undo reports the removed values as one change, then raises Count, CanUndo and
            // CanRedo in that order.
            Assert.Equal(new[] { "Count", "CanUndo", "CanRedo" }, changed);
        }
    }
}
