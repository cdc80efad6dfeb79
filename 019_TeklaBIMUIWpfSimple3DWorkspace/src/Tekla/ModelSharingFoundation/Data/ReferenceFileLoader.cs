using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Loads reference files step by step: the owner calls Load (from a timer or a loop) until it
    /// returns false. Each item hears its state through its IReferenceFileInfo callbacks, and the
    /// owner through the events.
    /// </summary>
    public sealed class ReferenceFileLoader<T> : IEnumerable<T>, IDisposable where T : IReferenceFileInfo
    {
        private readonly ReferenceFileManager manager = new ReferenceFileManager();
        private readonly List<T> items = new List<T>();
        private readonly List<T> pending = new List<T>();
        private readonly List<T> loading = new List<T>();
        private readonly Dictionary<T, ReferenceFile> files = new Dictionary<T, ReferenceFile>();
        private readonly CancellationTokenSource cancellation = new CancellationTokenSource();
        private bool started;

        public ReferenceFileLoader()
        {
            manager.AddPlugInsFromRegistry();
        }

        public string CacheDirectory
        {
            get { return manager.CacheDirectory; }
            set
            {
                manager.CacheDirectory = value;
                manager.Caching = !string.IsNullOrEmpty(value);
            }
        }

        public bool IsLoading
        {
            get { return pending.Count > 0 || loading.Count > 0; }
        }

        public void Add(T item)
        {
            Raise(Adding, item);
            items.Add(item);
            pending.Add(item);
            item.Added();
            Raise(Added, item);
        }

        public void Remove(T item)
        {
            if (!items.Contains(item))
            {
                return;
            }

            Raise(Removing, item);
            items.Remove(item);
            pending.Remove(item);
            loading.Remove(item);
            Unload(item);
            item.Removed();
            Raise(Removed, item);
            if (items.Count == 0)
            {
                Raise(Empty);
            }
        }

        public void Clear()
        {
            foreach (T item in items.ToArray())
            {
                Remove(item);
            }
        }

        /// <summary>
        /// Starts the pending files and reports on the ones loading. Returns true while work remains.
        /// </summary>
        public bool Load()
        {
            if (!started && IsLoading)
            {
                started = true;
                Raise(First);
            }

            foreach (T item in pending.ToArray())
            {
                pending.Remove(item);
                item.Waiting();
                try
                {
                    files.Add(item, manager.LoadReferenceFile(item.Location));
                    loading.Add(item);
                }
                catch (Exception exception)
                {
                    Fail(item, exception.Message);
                }
            }

            foreach (T item in loading.ToArray())
            {
                ReferenceFile file = files[item];
                switch (file.ProgressStatus)
                {
                    case ProgressStatus.Loaded:
                        loading.Remove(item);
                        item.Loaded(file, cancellation.Token);
                        Raise(Loaded, item);
                        break;
                    case ProgressStatus.Failed:
                    case ProgressStatus.Canceled:
                        loading.Remove(item);
                        string text = file.ProgressTitle;
                        Unload(item);
                        Fail(item, text);
                        break;
                    default:
                        item.Loading(file.ProgressTitle, file.ProgressPercentage);
                        Raise(Loading, item);
                        break;
                }
            }

            if (started && !IsLoading)
            {
                started = false;
                Raise(Ready);
            }

            return IsLoading;
        }

        public void Dispose()
        {
            cancellation.Cancel();
            items.Clear();
            pending.Clear();
            loading.Clear();
            files.Clear();
            manager.Dispose();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Fail(T item, string text)
        {
            item.Failed(text);
            Raise(Failed, item);
        }

        private void Unload(T item)
        {
            ReferenceFile file;
            if (files.TryGetValue(item, out file))
            {
                files.Remove(item);
                manager.UnloadReferenceFile(file);
            }
        }

        private void Raise(EventHandler<ReferenceFileInfoEventArgs<T>> handler, T item)
        {
            if (handler != null)
            {
                handler(this, new ReferenceFileInfoEventArgs<T>(item));
            }
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler<ReferenceFileInfoEventArgs<T>> Adding;

        public event EventHandler<ReferenceFileInfoEventArgs<T>> Added;

        public event EventHandler<ReferenceFileInfoEventArgs<T>> Removing;

        public event EventHandler<ReferenceFileInfoEventArgs<T>> Removed;

        public event EventHandler<ReferenceFileInfoEventArgs<T>> Loading;

        public event EventHandler<ReferenceFileInfoEventArgs<T>> Loaded;

        public event EventHandler<ReferenceFileInfoEventArgs<T>> Failed;

        /// <summary>
        /// Loading begins after the loader was idle.
        /// </summary>
        public event EventHandler First;

        /// <summary>
        /// Every file has loaded or failed.
        /// </summary>
        public event EventHandler Ready;

        /// <summary>
        /// The last file was removed.
        /// </summary>
        public event EventHandler Empty;
    }

    public class ReferenceFileInfoEventArgs<T> : EventArgs where T : IReferenceFileInfo
    {
        public ReferenceFileInfoEventArgs(T referenceFileInfo)
        {
            ReferenceFileInfo = referenceFileInfo;
        }

        public T ReferenceFileInfo { get; private set; }
    }
}
