/*
 * Builds an in-memory index that maps attribute value text to the names of the attributes carrying
 * that value, across all reference object attribute sets, but only after a 128 MB memory check
 * passes. Every model-file load or unload triggers a rebuild, and project deactivation clears the
 * index. A flag set on deactivation keeps later unloads from rebuilding until the next activation.
 * Each build runs as a task tied to the current cancellation source. Clear cancels that source and
 * swaps in a new one, so a superseded build stops at its next set. The calling thread waits on the
 * task, raising IndexingInProgress if it runs past 1.5 seconds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.ViewModel.Projects;

namespace Tekla.Reviewer.ViewModel.Entities {

    /// <summary>
    /// Creates indexes if memory is sufficient. Views should check if an index is available
    /// and display an appropriate error message if not.
    /// </summary>
    /// <remarks>
    /// This class works with a snapshot of model database:
    /// Changes to the database do not update the indexes.
    /// </remarks>
    [Export(typeof(OptionalIndexes))]
    public class OptionalIndexes : IPartImportsSatisfiedNotification {

        /// <summary>
        /// MEF calls this once the imported properties are set; the handlers below need
        /// ModelFileLoader and ProjectManagement, which are null until then.
        /// </summary>
        public void OnImportsSatisfied() {

            ProjectManagement.Activating += (s, e) => _projectClosing = false;
            ProjectManagement.Deactivated += (s, e) => {
                _projectClosing = true;
                Clear();
            };

            ModelFileLoader.AllLoaded += (s, e) => CreateIndexes();
            // Once Deactivated has set _projectClosing, unloads no longer rebuild the index until
            // Activating resets the flag.
            ModelFileLoader.Unloaded += (s, e) => {
                if(!_projectClosing) {
                    CreateIndexes();
                }

            };
        }

        /// <summary>
        /// Keys come from each attribute value's ToString. A name is added once per attribute
        /// occurrence, so a list can hold the same name more than once.
        /// </summary>
        private Dictionary<string, List<string>> _namesByValues = new Dictionary<string, List<string>>();
        private bool _isIndexAvailable;
        /// <summary>
        /// Replaced on every Clear, so cancelling it only reaches builds that took their token from
        /// this instance.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private bool _projectClosing;

        public bool IsIndexAvailable { get {return _isIndexAvailable;}}

        public IEnumerable<string> GetAttributeValues() {
            return _namesByValues.Keys;
        }

        /// <summary>
        /// With null this returns every name under every value, duplicates included; a value not in
        /// the index makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public IEnumerable<string> GetAttributeNames(string value = null) {
            if(value == null) {
                return _namesByValues.Values.SelectMany(p => p);
            }
            else {
                return _namesByValues[value];
            }
        }

        /// <summary>
        /// Merges the names of several values with duplicates removed; because SelectMany is lazy,
        /// an unknown value throws KeyNotFoundException only when the result is enumerated.
        /// </summary>
        public IEnumerable<string> GetAttributeNames(IEnumerable<string> values) {
            return values.SelectMany(v => _namesByValues[v]).Distinct();
        }

        public event EventHandler<TaskInProgressEventArgs> IndexingInProgress;

        /// <summary>
        /// The old index is always dropped first; if 128 MB cannot be reserved, the index stays
        /// empty and unavailable.
        /// </summary>
        private void CreateIndexes() {
            Clear();
            if(CheckMemoryForOptionalIndexes(128)) {
                CreateAttributeValuesByNamesIndex();
            }
        }

        private void Clear() {
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();

            _namesByValues.Clear();
            _isIndexAvailable = false;
        }

        [Import(typeof(IModelFileLoader))]
        public IModelFileLoader ModelFileLoader {get;set;}

        [Import(typeof(IReferenceObjects))]
        public IReferenceObjects ReferenceObjects {get;set;}

        [Import(typeof(ProjectManagement))]
        public ProjectManagement ProjectManagement {get;set;}

        private void CreateAttributeValuesByNamesIndex() {
            // Set before the build starts, so IsIndexAvailable already reads true while indexing
            // runs; a failed or cancelled build resets it through Clear.
            _isIndexAvailable = true;
            var token = _cancellationTokenSource.Token;

            var progress = new Tekla.Progress();
            var task = Async.Run(() => CreateAttributeValuesByNamesIndex(progress), token);

            try {
                // Raises IndexingInProgress, with the task and its progress, only if the build is
                // still running after 1.5 s, so quick builds show nothing; TaskEnded then blocks
                // on the result.
                DelayedActionBeforeWait(() => IndexingInProgress.Raise(this, new TaskInProgressEventArgs(task){Progress = progress}), task, 1500);
                TaskEnded(task);
            }
            catch(AggregateException e) {
                // Cancellation and thread aborts are not logged, but every inner error, logged or
                // not, is marked handled and clears the index.
                e.Handle(error => {
                    if(!(error is ThreadAbortException) && !(error is OperationCanceledException)) {
                        DebugOutput.WriteLine(this, error.Message);
                    }
                    Clear();
                    return true;
                });
            }
        }

        private Dictionary<string, List <string>> CreateAttributeValuesByNamesIndex(Progress progress) {
            var namesByValues = new Dictionary<string, List<string>>();
            var token = _cancellationTokenSource.Token;

            var sets = ReferenceObjects.ReferenceObjectAttributeSets.ToList();
            // Progress is reported about every twentieth of the sets: with 200 sets xPortion is
            // 10, so reports fire at i = 11, 21, 31 as 5, 10, 15 percent. With fewer than 20 sets
            // xPortion is 0, and every set after the first reports.
            int xPortion = sets.Count/20, counter = 1,i = 0;
            foreach(var attributeSet in sets) {
                if(i > counter * xPortion) {
                    var p = 100 * i / sets.Count;
                    progress.ReportProgress(p);
                    counter += 1;
                }
                i++;
                // Checks the token taken when this build started, so a Clear from another thread
                // stops this loop at the next set.
                token.ThrowIfCancellationRequested();
                CreateAttributeValuesByNamesIndex(attributeSet, namesByValues);
            }

            // Reported after the loop, so an empty set list, which skips the loop and never
            // divides by Count, still ends at 100.
            progress.ReportProgress(100);
            Thread.Sleep(100);
            return namesByValues;
        }

        /// <summary>
        /// A value seen before appends the attribute's name to the existing list instead of
        /// replacing it.
        /// </summary>
        private static void CreateAttributeValuesByNamesIndex(ReferenceObjectAttributeSet attributeSet,
                                              IDictionary<string, List<string>> namesByValues) {
            foreach(var attribute in attributeSet.Attributes) {
                List<string> names;
                if(namesByValues.TryGetValue(attribute.Value.ToString(), out names)) {
                    names.Add(attribute.Name);
                }
                else {
                    namesByValues[attribute.Value.ToString()] = new List<string>{attribute.Name};
                }
            }
        }

        /// <summary>
        /// Reserves size megabytes through MemoryFailPoint and releases the reservation at once. If
        /// that fails, it forces a collection and returns false.
        /// </summary>
        private static bool CheckMemoryForOptionalIndexes(int size) {
            try {
                using(var failPoint = new MemoryFailPoint(size)) {

                }
            }
            catch(InsufficientMemoryException) {
                GC.Collect();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns as soon as the task ends, or once the action has run after delay ms; because it
        /// checks every 100 ms, the action fires between delay and roughly delay + 100 ms.
        /// </summary>
        private static void DelayedActionBeforeWait(Action action, Task task, int delay) {
            // calling task.Wait() can be a very expensive operation so we want to wait
            // until the delay has passed before checking if the task has been completed
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            while(true) {
                if(task.IsCompleted || task.IsCanceled || task.IsFaulted) {
                    break;
                }
                if(stopWatch.ElapsedMilliseconds > delay) {
                    action.Invoke();
                    break;
                }
                Thread.Sleep(100);
            }
            stopWatch.Stop();
        }

        /// <summary>
        /// Reading Result blocks until the task ends and throws AggregateException for a faulted or
        /// cancelled task, which the caller's catch handles; only a finished build with a non-null
        /// result replaces the index.
        /// </summary>
        private void TaskEnded(Task<Dictionary<string, List<string>>> task) {
            if(task.Result != null && !task.IsCanceled && !task.IsFaulted) {
                _namesByValues = task.Result;
                return;
            }
            Clear();
        }
    }
}
