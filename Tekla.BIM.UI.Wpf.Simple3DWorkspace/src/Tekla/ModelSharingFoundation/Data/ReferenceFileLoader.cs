/*
 * Runs a queue of reference-file imports one step at a time, driven by repeated calls to Load. Add
 * puts an item both in the tracked list and in the pending queue. Load moves the head of the queue
 * into current, starts the import through the manager, and on later calls polls its status until
 * it is loaded, failed or canceled. The item is told of each stage through its own methods, and
 * the loader raises matching events; the busy flag brackets a run from First to Ready.
 */
namespace Tekla.ModelSharingFoundation.Data
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;

  /// <summary>
  /// Event data naming the item a reference file loader works on.
  /// </summary>
  public class ReferenceFileLoaderEventArgs<T> : EventArgs
  {
    public ReferenceFileLoaderEventArgs(T referenceFileInfo)
    {
      ReferenceFileInfo = referenceFileInfo;
    }

    public T ReferenceFileInfo { get; private set; }
  }

  /// <summary>
  /// Loads the reference files of its items one at a time through the reference file manager. The owner
  /// polls Load, which takes one step and returns true while work remains.
  /// </summary>
  public sealed class ReferenceFileLoader<T> : IEnumerable<T>, IDisposable where T : class, IReferenceFileInfo
  {
    private readonly ReferenceFileManager manager = new ReferenceFileManager();
    private readonly List<T> items = new List<T>();
    /// <summary>
    /// Items not yet started, oldest first; an item is never both pending and current.
    /// </summary>
    private readonly List<T> pending = new List<T>();
    /// <summary>
    /// Import results by item, kept from the start of a load until Unload removes the entry and
    /// releases it in the manager.
    /// </summary>
    private readonly Dictionary<T, ReferenceFile> referenceFiles = new Dictionary<T, ReferenceFile>();
    /// <summary>
    /// The token is passed to item.Loaded; the source is replaced after each cancel so that later
    /// items get a token that is not canceled.
    /// </summary>
    private CancellationTokenSource cancellation = new CancellationTokenSource();
    private T current;
    private bool busy;

    public ReferenceFileLoader()
    {
      try
      {
        manager.AddPlugInsFromRegistry();
      }
      catch (Exception ex)
      {
        // A plugin failure is logged and swallowed, so construction still succeeds.
        DebugOutput.WriteLine(this, "Failed to load import plugins. {0}", ex.Message);
      }
    }

    public event EventHandler<ReferenceFileLoaderEventArgs<T>> Adding;
    public event EventHandler<ReferenceFileLoaderEventArgs<T>> Added;
    public event EventHandler<ReferenceFileLoaderEventArgs<T>> Removing;
    public event EventHandler<ReferenceFileLoaderEventArgs<T>> Removed;
    public event EventHandler<ReferenceFileLoaderEventArgs<T>> Loading;
    public event EventHandler<ReferenceFileLoaderEventArgs<T>> Loaded;
    public event EventHandler<ReferenceFileLoaderEventArgs<T>> Failed;

    /// <summary>Raised when loading starts after the loader was idle.</summary>
    public event EventHandler First;

    /// <summary>Raised when the last queued item has been loaded or has failed.</summary>
    public event EventHandler Ready;

    /// <summary>Raised when the last item is removed.</summary>
    public event EventHandler Empty;

    public string CacheDirectory
    {
      get { return manager.CacheDirectory; }
      set
      {
        manager.CacheDirectory = value;
        // Caching follows the directory, so a null or empty value switches it off.
        manager.Caching = !string.IsNullOrEmpty(value);
      }
    }

    public bool IsLoading
    {
      get { return busy; }
    }

    public void Add(T item)
    {
      // An item already present, as judged by List.Contains, is ignored and raises no events.
      if (items.Contains(item))
        return;

      Raise(Adding, item);
      items.Add(item);
      pending.Add(item);
      item.Added();
      item.Waiting();
      Raise(Added, item);
    }

    public void Remove(T item)
    {
      if (!items.Contains(item))
        return;

      Raise(Removing, item);
      // Cancels the token given to this item's Loaded call and clears current, so the next Load
      // starts the next pending item instead of polling a removed one.
      if (item == current)
      {
        cancellation.Cancel();
        cancellation = new CancellationTokenSource();
        current = null;
      }

      pending.Remove(item);
      Unload(item);
      items.Remove(item);
      item.Removed();
      Raise(Removed, item);

      // Removing the last item ends a run without Ready; Empty is raised instead, and because busy
      // is reset here, Continue later stays silent.
      if (items.Count == 0)
      {
        busy = false;
        Raise(Empty);
      }
    }

    public void Clear()
    {
      // Iterates over a copy because Remove changes items.
      foreach (var item in items.ToArray())
        Remove(item);
    }

    /// <summary>
    /// Starts the next queued item, or reports on the one loading. Returns true while items remain to load.
    /// </summary>
    public bool Load()
    {
      if (current == null)
      {
        if (pending.Count == 0)
          return Continue();

        if (!busy)
        {
          busy = true;
          Raise(First);
        }

        // First in, first out: pending[0] is the oldest queued item.
        current = pending[0];
        pending.RemoveAt(0);

        try
        {
          referenceFiles[current] = manager.LoadReferenceFile(current.Location);
        }
        catch (Exception ex)
        {
          // No referenceFiles entry exists in this case, so Unload inside Fail has nothing to
          // release.
          Fail(ex.Message);
          return Continue();
        }
      }

      // Kept in a local because Fail and the Loaded branch clear current before the item is used
      // again.
      var item = current;
      var referenceFile = referenceFiles[item];

      switch (referenceFile.ProgressStatus)
      {
        case ProgressStatus.Loaded:
          try
          {
            item.Loaded(referenceFile, cancellation.Token);
          }
          catch (Exception ex)
          {
            Fail(ex.Message);
            return Continue();
          }

          current = null;
          Raise(Loaded, item);
          break;

        // Both outcomes go through Fail, which unloads the file and reports the item as failed.
        case ProgressStatus.Failed:
        case ProgressStatus.Canceled:
          // A failed load gives its reason in the import log; the progress title is empty then.
          var error = referenceFile.ImportLogEntryCollection.LastOrDefault(e => e.Level == ImportLogEntryLevel.Error || e.Level == ImportLogEntryLevel.Unsupported);
          Fail(error != null ? error.DetailedInformation : referenceFile.ProgressTitle);
          break;

        // Still in progress: the title and percentage are reported, current stays set, and true
        // tells the owner to keep polling.
        default:
          item.Loading(referenceFile.ProgressTitle, referenceFile.ProgressPercentage);
          Raise(Loading, item);
          return true;
      }

      return Continue();
    }

    public IEnumerator<T> GetEnumerator()
    {
      return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    /// <summary>
    /// Removing every item unloads its file before the manager is disposed.
    /// </summary>
    public void Dispose()
    {
      Clear();
      manager.Dispose();
    }

    /// <summary>
    /// True while an item is loading or queued; on the first false after a run it clears busy and
    /// raises Ready once.
    /// </summary>
    private bool Continue()
    {
      if (current != null || pending.Count > 0)
        return true;

      if (busy)
      {
        busy = false;
        Raise(Ready);
      }

      return false;
    }

    private void Fail(string errorText)
    {
      var item = current;
      current = null;
      Unload(item);
      item.Failed(errorText);
      Raise(Failed, item);
    }

    private void Unload(T item)
    {
      ReferenceFile referenceFile;
      if (referenceFiles.TryGetValue(item, out referenceFile))
      {
        referenceFiles.Remove(item);
        manager.UnloadReferenceFile(referenceFile);
      }
    }

    private void Raise(EventHandler<ReferenceFileLoaderEventArgs<T>> handler, T item)
    {
      if (handler != null)
        handler(this, new ReferenceFileLoaderEventArgs<T>(item));
    }

    private void Raise(EventHandler handler)
    {
      if (handler != null)
        handler(this, EventArgs.Empty);
    }
  }
}
