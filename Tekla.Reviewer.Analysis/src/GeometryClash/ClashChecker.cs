namespace Tekla.Reviewer.Analysis.GeometryClash
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Tekla.Reviewer.Primitives;
    using Tekla;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Threading.Tasks;
    using System.Threading;
    using System.Windows.Threading;

    /// <summary>
    /// Clash checker provider.
    /// </summary>
    [Export(typeof(IModelCheckerProvider))]
    internal sealed class ClashChecker : IModelCheckerProvider, INotifyPropertyChanged, IDisposable
    {
        static ClashChecker()
        {
            // Supports requires this flag as well as a ClashCriteria; it is set only here, always
            // to true.
            IsClashEngineAvailable = true;
        }

        private readonly List<ClashCheckerWorkItem> _workQueue = new List<ClashCheckerWorkItem>();
        /// <summary>
        /// A DispatcherTimer ticks on the dispatcher of the thread that constructs the checker. All
        /// queue reads and writes in ticks happen on that thread.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer
        {
            Interval = TimeSpan.FromSeconds(0.3)
        };
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ClashChecker" /> class.
        /// </summary>
        public ClashChecker()
        {
            this._timer.Tick += this.OnTimerTick;
        }

        /// <summary>
        /// Occurs when property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets a value indicating whether clash engine is available or not.
        /// </summary>
        public static bool IsClashEngineAvailable { get; private set; }

        /// <summary>
        /// Gets a value indicating whether clash checker is busy processing the checking.
        /// </summary>
        public bool IsBusy
        {
            // Busy exactly while the timer runs. Schedule starts it when adding work; ticks and
            // CancelAll stop it once the queue is empty.
            get { return this._timer.IsEnabled; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is disposed.
        /// </summary>
        private bool IsDisposed
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets model parts source to check.
        /// </summary>
        [Import(typeof(IModelPartsSource))]
        internal IModelPartsSource ModelPartsSource
        {
            private get;
            set;
        }

        /// <summary>
        /// Determines whether checker supports specified constraint.
        /// </summary>
        /// <param name="constraint">Constraint which shall be checked.</param>
        /// <returns>Returns <c>true</c> if checker supports specified constraint, <c>false</c> otherwise.</returns>
        public bool Supports(ConstraintCriteria constraint)
        {
            if (constraint == null)
            {
                throw new ArgumentNullException("constraint");
            }

            return constraint is ClashCriteria && IsClashEngineAvailable;
        }

        /// <summary>
        /// Starts new analyzis.
        /// </summary>
        /// <param name="constraint">Constraint which shall be checked as a background process.</param>
        /// <param name="onProgressChanged">Action which will be performed on progress changed.</param>
        /// <param name="cancellationToken">Cancellation token to cancel background process.</param>
        /// <returns>Returns background task which performs specified checking process.</returns>
        public Task<IEnumerable<Issue>> StartNew(ConstraintCriteria constraint, Action<ModelCheckerProgressChangedEventArgs> onProgressChanged, CancellationToken cancellationToken)
        {
            // The disposed check comes before argument validation, so a disposed checker always
            // reports ObjectDisposedException.
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }

            if (constraint == null)
            {
                throw new ArgumentNullException("constraint");
            }

            if (!this.Supports(constraint))
            {
                throw new NotSupportedException("Not supported constraint.");
            }

            // The cast cannot give null because Supports has already required a ClashCriteria.
            var workItem = new ClashCheckerWorkItem(this.ModelPartsSource, constraint as ClashCriteria, onProgressChanged, cancellationToken);

            this.Schedule(workItem);

            return workItem.TaskCompletionSource.Task;
        }

        /// <summary>
        /// Cancels all jobs.
        /// </summary>
        public void CancelAll()
        {
            if (this.IsDisposed)
            {
                throw new ObjectDisposedException(this.ToString());
            }

            if (this.IsBusy)
            {
                // Stopping first means no further tick polls items that are being cancelled.
                this._timer.Stop();
                foreach (var wi in this._workQueue)
                {
                    // Per-item failures are swallowed so one item cannot stop the rest from being
                    // cancelled. SetCanceled throws if that task has already completed.
                    try
                    {
                        wi.Cancel();
                        wi.TaskCompletionSource.SetCanceled();
                        wi.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }

                this._workQueue.Clear();

                this.PropertyChanged.Raise(_ => this.IsBusy);
            }
        }

        /// <summary>
        /// Disposes instance.
        /// </summary>
        public void Dispose()
        {
            if (!this.IsDisposed)
            {
                try
                {
                    // Errors from cancelling are ignored so disposal always completes and marks
                    // the instance disposed.
                    this.CancelAll();
                }
                catch (Exception)
                {
                }

                GC.SuppressFinalize(this);
                // Set after CancelAll, because CancelAll throws once IsDisposed is true.
                this.IsDisposed = true;
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // A snapshot is iterated so that items can be removed from the list inside the loop.
            foreach (var wi in _workQueue.ToArray().Where(wi => wi.CancellationToken.IsCancellationRequested))
            {
                wi.Cancel();
                _workQueue.Remove(wi);
            }

            // Only the head item is polled per tick, so items are processed one at a time in queue
            // order, every 0.3 s.
            var workItem = _workQueue.FirstOrDefault();
            if (workItem != null)
            {
                workItem.FetchResults();

                // An unfinished head item stays queued and is polled again on the next tick.
                if (workItem.IsCompleted)
                {
                    _workQueue.Remove(workItem);
                }
            }

            if (!_workQueue.Any())
            {
                this._timer.Stop();
                this.PropertyChanged.Raise(_ => IsBusy);
            }
        }

        private void Schedule(ClashCheckerWorkItem workItem)
        {
            // An already-cancelled token completes the task as cancelled at once, without queuing
            // it or starting the timer.
            if (!workItem.CancellationToken.IsCancellationRequested)
            {
                _workQueue.Add(workItem);
                // The busy notification is raised only on the idle-to-busy transition, not for
                // every added item.
                if (!this._timer.IsEnabled)
                {
                    this._timer.Start();
                    this.PropertyChanged.Raise(_ => this.IsBusy);
                }
            }
            else
            {
                workItem.TaskCompletionSource.SetCanceled();
            }
        }
    }
}
