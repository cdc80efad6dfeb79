/*
 * Tracks model files through three observable queues (pending, loading and loaded) and turns each
 * into a reference file through a reference file manager. Add puts a file in the pending queue and
 * starts a 50 ms dispatcher timer. On each tick, pending files are promoted into loading while
 * fewer than two are loading, and then every loading file's progress is polled. Files that finish
 * move to loaded, and files that fail or are cancelled are dropped. Two dictionaries keep the
 * model-file to reference-file link in both directions for every file past pending. Events report
 * each step, and Clear or Remove undo it.
 */
namespace Tekla.Reviewer.Services
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Windows.Threading;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer;

    /// <summary>
    /// Exported through MEF under its interface, so consumers receive it as IModelFileLoader.
    /// </summary>
    [Export(typeof(IModelFileLoader))]
    public sealed class ModelFileLoader : IModelFileLoader
    {
        /// <summary>
        /// This is the cap on concurrent loads. With three files added, the first tick moves two
        /// into loading and leaves the third pending until one of them leaves the loading queue.
        /// </summary>
        private const int MaximumLoadingQueueLength = 2;
        private static readonly string CacheDirectoryPath = Path.Combine(Primitive.DefaultRootFolder, "cache");

        /// <summary>
        /// Progress is polled on the dispatcher thread every 50 ms instead of through callbacks, so
        /// all queue changes and events happen on that thread.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(50) };
        private readonly ReferenceFileManager referenceFileManager = new ReferenceFileManager();

        private readonly ObservableCollection<ModelFile> pending = new ObservableCollection<ModelFile>();
        private readonly ObservableCollection<ModelFile> loading = new ObservableCollection<ModelFile>();
        private readonly ObservableCollection<ModelFile> loaded = new ObservableCollection<ModelFile>();

        /// <summary>
        /// This map and the one below are written only through Associate and Unassociate so they
        /// stay mirror images. A model file is in them only while it is loading or loaded.
        /// </summary>
        private readonly Dictionary<ModelFile, ReferenceFile> modelFileToReferenceFile = new Dictionary<ModelFile, ReferenceFile>();
        private readonly Dictionary<ReferenceFile, ModelFile> referenceFileToModelFile = new Dictionary<ReferenceFile, ModelFile>();

        public ModelFileLoader()
        {
            // The read-only wrappers expose the live collections, so observers see every change
            // but cannot edit the queues.
            this.PendingModelFiles = this.pending.AsReadOnly();
            this.LoadingModelFiles = this.loading.AsReadOnly();
            this.LoadedModelFiles = this.loaded.AsReadOnly();

            // Both setup steps log their failures and continue, so construction still succeeds
            // without plugins or caching.
            this.LoadImportPlugins();
            this.CreateCacheDirectory();

            this.timer.Tick += (s, e) =>
            {
                // The timer is stopped before work starts so a slow tick cannot overlap the next
                // one. It is restarted below only while work remains.
                this.timer.Stop();

                // Pending is processed before loading, so a slot freed by a finished load is
                // refilled on the next tick, about 50 ms later.
                this.ProcessPendingQueue();
                this.ProcessLoadingQueue();

                // AllLoaded fires once both queues drain, even if some files failed or were
                // cancelled on the way.
                if (this.pending.Count == 0 && this.loading.Count == 0)
                {
                    this.AllLoaded.Raise(this, EventArgs.Empty);
                }
                else
                {
                    this.timer.Start();
                }
            };
        }

        public ReadOnlyObservableCollection<ModelFile> PendingModelFiles { get; private set; }

        public ReadOnlyObservableCollection<ModelFile> LoadingModelFiles { get; private set; }

        public ReadOnlyObservableCollection<ModelFile> LoadedModelFiles { get; private set; }

        public event EventHandler<ModelFileEventArgs> Pending;

        public event EventHandler<ModelFileEventArgs> PendingCancelled;

        public event EventHandler<ReferenceFileModelFileEventArgs> Loading;

        public event EventHandler<ReferenceFileModelFileEventArgs> LoadingProgress;

        public event EventHandler<ReferenceFileModelFileEventArgs> LoadingFailed;

        public event EventHandler<ReferenceFileModelFileEventArgs> LoadingCancelled;

        public event EventHandler<ReferenceFileModelFileEventArgs> Loaded;

        public event EventHandler<ReferenceFileModelFileEventArgs> Unloaded;

        public event EventHandler AllLoaded;

        public event EventHandler AllUnloaded;

        public void Dispose()
        {
            this.Clear();

            this.referenceFileManager.Dispose();
        }

        public void Clear()
        {
            // The timer is stopped first so no tick can move entries between queues while they are
            // being emptied.
            this.timer.Stop();

            // Each loop iterates a snapshot because it removes items from the collection it walks.
            foreach (var modelFile in this.pending.ToArray())
            {
                this.pending.Remove(modelFile);
                this.PendingCancelled.Raise(this, new ModelFileEventArgs(modelFile));
            }
            foreach (var modelFile in this.loading.ToArray())
            {
                // The association is kept until the end of Clear so this lookup still finds the
                // reference file for loading and loaded entries.
                var referenceFile = this.GetReferenceFile(modelFile);
                referenceFile.CancelLoading();
                this.loading.Remove(modelFile);

                this.LoadingCancelled.Raise(this, new ReferenceFileModelFileEventArgs(referenceFile, modelFile));
            }
            foreach (var modelFile in this.loaded.ToArray())
            {
                var referenceFile = this.GetReferenceFile(modelFile);
                this.loaded.Remove(modelFile);

                this.Unloaded.Raise(this, new ReferenceFileModelFileEventArgs(referenceFile, modelFile));
            }

            // AllUnloaded is raised even when nothing was queued.
            this.AllUnloaded.Raise(this, EventArgs.Empty);

            // Every reference file that was ever associated and not yet removed is unloaded and
            // disposed after its events have fired, and only then are both maps emptied.
            foreach (var referenceFile in this.referenceFileToModelFile.Keys)
            {
                this.referenceFileManager.UnloadReferenceFile(referenceFile);
                referenceFile.Dispose();
            }

            this.modelFileToReferenceFile.Clear();
            this.referenceFileToModelFile.Clear();
        }

        public void Add(ModelFile modelFile)
        {
            Require.ArgumentNotNull(modelFile, "modelFile");
            Require.ArgumentIdentifierNotNullOrEmpty(modelFile, "modelFile");

            if (modelFile.Location == null)
            {
                throw new ArgumentException("Model file does not have a location.", "modelFile");
            }

            // A file that is already pending, loading or loaded is ignored, which keeps Associate
            // from hitting a duplicate key. The timer is still started, which is harmless.
            if (!this.pending.Contains(modelFile) && !this.modelFileToReferenceFile.ContainsKey(modelFile))
            {
                this.pending.Add(modelFile);
                this.Pending.Raise(this, new ModelFileEventArgs(modelFile));
            }

            this.timer.Start();
        }

        public void Remove(ModelFile modelFile)
        {
            Require.ArgumentNotNull(modelFile, "modelFile");
            Require.ArgumentIdentifierNotNullOrEmpty(modelFile, "modelFile");

            // Only one branch applies, because a file sits in at most one queue. An unknown file
            // is a silent no-op.
            if (this.pending.Contains(modelFile))
            {
                this.pending.Remove(modelFile);
                this.PendingCancelled.Raise(this, new ModelFileEventArgs(modelFile));
            }
            else if (this.loading.Contains(modelFile))
            {
                var referenceFile = this.GetReferenceFile(modelFile);
                // The finally block unlinks, unloads and disposes the reference file even if
                // cancelling or an event handler throws.
                try
                {
                    referenceFile.CancelLoading();
                    this.loading.Remove(modelFile);

                    this.LoadingCancelled.Raise(this, new ReferenceFileModelFileEventArgs(referenceFile, modelFile));
                }
                finally
                {
                    this.Unassociate(modelFile, referenceFile);

                    this.referenceFileManager.UnloadReferenceFile(referenceFile);
                    referenceFile.Dispose();
                }
            }
            else if (this.loaded.Contains(modelFile))
            {
                var referenceFile = this.GetReferenceFile(modelFile);
                try
                {
                    this.loaded.Remove(modelFile);

                    this.Unloaded.Raise(this, new ReferenceFileModelFileEventArgs(referenceFile, modelFile));
                }
                finally
                {
                    this.Unassociate(modelFile, referenceFile);

                    this.referenceFileManager.UnloadReferenceFile(referenceFile);
                    referenceFile.Dispose();
                }
            }
        }

        public ModelFile GetModelFile(ReferenceFile referenceFile)
        {
            Require.ArgumentNotNull(referenceFile, "referenceFile");

            // This reverse lookup finds nothing for a pending model file, since pending files have
            // no reference file yet.
            return this.referenceFileToModelFile.GetValueOrDefault(referenceFile);
        }

        public ReferenceFile GetReferenceFile(ModelFile modelFile)
        {
            Require.ArgumentNotNull(modelFile, "modelFile");

            return this.modelFileToReferenceFile.GetValueOrDefault(modelFile);
        }

        private void LoadImportPlugins()
        {
            try
            {
                referenceFileManager.AddPlugInsFromRegistry();
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine(this, "Failed to load import plugins. {0}", ex.Message);
            }
        }

        private void CreateCacheDirectory()
        {
            try
            {
                if (!Directory.Exists(CacheDirectoryPath))
                {
                    Directory.CreateDirectory(CacheDirectoryPath);
                }

                // Caching is switched on only after the directory exists. If creating it throws,
                // these lines are skipped and the manager keeps its previous cache settings.
                this.referenceFileManager.CacheDirectory = CacheDirectoryPath;
                this.referenceFileManager.Caching = true;
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine(this, "Failed to create reference file cache directory. {0}", ex.Message);
            }
        }

        private ReferenceFile CreateReferenceFile(ModelFile modelFile)
        {
            // The load is started from the file's location, which Add requires to be non-null. Its
            // progress is then read through ProgressStatus.
            return this.referenceFileManager.LoadReferenceFile(modelFile.Location);
        }

        private ModelFile TakeFirstPendingModelFile()
        {
            var modelFile = this.pending[0];
            this.pending.RemoveAt(0);
            return modelFile;
        }

        private void ProcessPendingQueue()
        {
            // The loop fills every free loading slot in one tick. Each iteration's try block keeps
            // one bad file from stopping the rest.
            while (this.pending.Count > 0 && this.loading.Count < MaximumLoadingQueueLength)
            {
                try
                {
                    // The file leaves pending before its reference file is created. If creation or
                    // association throws, the catch only logs, and the file is in no queue and
                    // raises no event.
                    var modelFile = this.TakeFirstPendingModelFile();
                    var referenceFile = this.CreateReferenceFile(modelFile);

                    this.Associate(modelFile, referenceFile);

                    this.loading.Add(modelFile);
                    this.Loading.Raise(this, new ReferenceFileModelFileEventArgs(referenceFile, modelFile));
                }
                catch (Exception ex)
                {
                    DebugOutput.WriteLine(this, ex.Message);
                }
            }
        }

        private void ProcessLoadingQueue()
        {
            if (this.loading.Count > 0)
            {
                // A snapshot is taken because Loaded, Failed and Canceled entries are removed from
                // loading during the loop.
                var modelFiles = this.loading.ToArray();

                foreach (var modelFile in modelFiles)
                {
                    var referenceFile = this.GetReferenceFile(modelFile);

                    // Statuses not listed here leave the file in loading untouched until a later
                    // tick.
                    switch (referenceFile.ProgressStatus)
                    {
                        case ProgressStatus.Caching:
                        case ProgressStatus.Loading:
                            {
                                this.LoadingProgress.Raise(this, new ReferenceFileModelFileEventArgs(referenceFile, modelFile));

                                break;
                            }
                        // A loaded file keeps its association, since loaded entries still need
                        // their reference file for Remove and Clear.
                        case ProgressStatus.Loaded:
                            {
                                this.loading.Remove(modelFile);
                                this.loaded.Add(modelFile);

                                this.Loaded.Raise(this, new ReferenceFileModelFileEventArgs(referenceFile, modelFile));

                                break;
                            }
                        case ProgressStatus.Failed:
                            {
                                // Failed and cancelled files are unlinked and disposed after their
                                // event, even if a handler throws, so the maps never hold a
                                // disposed reference file.
                                try
                                {
                                    this.loading.Remove(modelFile);

                                    this.LoadingFailed.Raise(this, new ReferenceFileModelFileEventArgs(referenceFile, modelFile));
                                }
                                finally
                                {
                                    this.Unassociate(modelFile, referenceFile);

                                    referenceFile.Dispose();
                                }

                                break;
                            }
                        case ProgressStatus.Canceled:
                            {
                                try
                                {
                                    this.loading.Remove(modelFile);

                                    this.LoadingCancelled.Raise(this, new ReferenceFileModelFileEventArgs(referenceFile, modelFile));
                                }
                                finally
                                {
                                    this.Unassociate(modelFile, referenceFile);

                                    referenceFile.Dispose();
                                }

                                break;
                            }
                    }
                }
            }
        }

        private void Associate(ModelFile modelFile, ReferenceFile referenceFile)
        {
            // Dictionary.Add throws on a duplicate key, so a model file or reference file can be
            // linked only once.
            this.modelFileToReferenceFile.Add(modelFile, referenceFile);
            this.referenceFileToModelFile.Add(referenceFile, modelFile);
        }

        private void Unassociate(ModelFile modelFile, ReferenceFile referenceFile)
        {
            // Removing a key that is absent is a no-op, so calling this again does no harm.
            this.modelFileToReferenceFile.Remove(modelFile);
            this.referenceFileToModelFile.Remove(referenceFile);
        }
    }
}
