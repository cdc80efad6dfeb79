namespace Tekla
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Threading;

    /// <summary>
    /// Generic progress class that is passed by the task to be invoked.
    /// </summary>
    /// <remarks>
    /// This class is loosely modeled on <see cref="System.Windows.Threading.DispatcherOperation"/>.
    /// </remarks>
    public sealed class Progress
    {
        /// <summary>
        /// Invikes whenever the progress is change in the opertion.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Represents the native progress where it is not supported one.
        /// </summary>
        public static readonly Progress None = new Progress(null);

        /// <summary>
        /// A null context turns progress reporting off, which is how None is built.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="Progress"/> class.
        /// </summary>
        /// <remarks>
        /// Uses <see cref="SynchronizationContext.Current"/> as the synchronization context.
        /// </remarks>
        public Progress()
            : this(SynchronizationContext.Current)
        {
        }

        private Progress(SynchronizationContext synchronizationContext)
        {
            this.synchronizationContext = synchronizationContext;
        }

        /// <summary>
        /// Gets a value indicating whether this instance can report progress.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if this instance can report progress; otherwise, <see langword="false" /> is returned.
        /// </value>
        public bool CanReportProgress
        {
            get
            {
                return this.synchronizationContext != null;
            }
        }

        /// <summary>
        /// Reports the progress of the operation.
        /// </summary>
        /// <param name="percentProgress">The progress of the operation to report.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReportProgress(int percentProgress)
        {
            if (!this.CanReportProgress)
            {
                return;
            }

            // From another thread the event is posted to the captured context, so reporting from a
            // worker does not block. On the same context it is raised directly.
            if (this.synchronizationContext != SynchronizationContext.Current)
            {
                this.synchronizationContext.Post((_) => this.ProgressChanged.Raise(this, percentProgress), null);
            }
            else
            {
                this.ProgressChanged.Raise(this, percentProgress);
            }
        }
    }
}
