/*
 * Drives ReferenceFileLoader with two items: a minimal IFC file and a one-character file of
 * another type, with the IFC added twice. Each Load call advances the queue and returns whether
 * loading goes on. The loader raises its events and calls each item's status methods in order,
 * ending with Removed on every item and Empty after Clear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Tekla.ModelSharingFoundation.Data;
using Xunit;

namespace Tekla.Reviewer.Services.Tests
{
  public class ReferenceFileLoaderTests
  {
    /// <summary>
    /// Records each callback the loader makes on the item, so the order can be compared after the
    /// loader is disposed.
    /// </summary>
    private sealed class Item : IReferenceFileInfo
    {
      public readonly List<string> Calls = new List<string>();
      public Item(string location) { Location = location; }
      public string Location { get; private set; }
      public void Added() { Calls.Add("Added"); }
      public void Waiting() { Calls.Add("Waiting"); }
      public void Loading(string statusText, double progressPercentage) { Calls.Add("Loading"); }
      /// <summary>
      /// Only the file name is logged, so the expected calls don't depend on the random temp
      /// folder.
      /// </summary>
      public void Loaded(ReferenceFile referenceFile, CancellationToken cancellationToken) { Calls.Add("Loaded " + Path.GetFileName(referenceFile.FileName)); }
      public void Failed(string errorText) { Calls.Add("Failed"); }
      public void Removed() { Calls.Add("Removed"); }
    }

    [Fact]
    public void LoadsQueuedFilesOneStepAtATimeAndReportsFailures()
    {
      var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      try
      {
        var ifc = new Item(Path.Combine(folder, "a.ifc"));
        var sketch = new Item(Path.Combine(folder, "b.skp"));
        // Just the opening and closing lines of an IFC file; the .skp file holds one character and
        // is expected to fail.
        File.WriteAllText(ifc.Location, "ISO-10303-21;\nEND-ISO-10303-21;\n");
        File.WriteAllText(sketch.Location, "x");
        var events = new List<string>();

        using (var loader = new ReferenceFileLoader<Item>())
        {
          loader.First += (s, e) => events.Add("First");
          loader.Loaded += (s, e) => events.Add("Loaded " + (e.ReferenceFileInfo == ifc));
          loader.Failed += (s, e) => events.Add("Failed " + (e.ReferenceFileInfo == sketch));
          loader.Ready += (s, e) => events.Add("Ready");
          loader.Empty += (s, e) => events.Add("Empty");
          loader.Add(ifc);
          loader.Add(sketch);
          // Adding the IFC item again creates no second queue entry: its calls show Added and
          // Waiting only once.
          loader.Add(ifc);

          // The first Load returns true and leaves IsLoading true, meaning work remains.
          Assert.True(loader.Load());
          Assert.True(loader.IsLoading);
          // By the second call both files are done: Load returns false and the loader is idle,
          // after raising First, Loaded for the IFC, Failed for the other file and Ready.
          Assert.False(loader.Load());
          Assert.False(loader.IsLoading);
          Assert.Equal(new[] { "First", "Loaded True", "Failed True", "Ready" }, events);

          // Clear removes both items, each of which gets Removed, and the loader raises Empty as
          // its last event.
          loader.Clear();
        }

        // Each item's calls run Added, Waiting, then Loaded or Failed, then Removed.
        Assert.Equal(new[] { "Added", "Waiting", "Loaded a.ifc", "Removed" }, ifc.Calls);
        Assert.Equal(new[] { "Added", "Waiting", "Failed", "Removed" }, sketch.Calls);
        Assert.Equal("Empty", events[events.Count - 1]);
      }
      finally
      {
        Directory.Delete(folder, true);
      }
    }
  }
}
