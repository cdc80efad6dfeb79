namespace Tekla
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Creates a new <see cref="TaskInProgressEventArgs"/>.
    /// </summary>
    public class TaskInProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TaskInProgressEventArgs"/> class.
        /// </summary>
        /// <param name="task">The task in progress.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "The null check is not really a validation, it's an assertion.")]
        public TaskInProgressEventArgs(Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            // Progress defaults to None, which never reports, so the property is never null unless
            // a caller sets it to null.
            this.Progress = Progress.None;
            this.Task = task;
            // Message starts as an empty string rather than null.
            this.Message = string.Empty;
        }

        /// <summary>
        /// Gets or sets the CancellationTokenSource of the task if the task is cancellable, <see langword="null"/> if the task itself is not cancellable.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; set; }

        /// <summary>
        /// Gets or sets the progress of the task.
        /// </summary>
        public Progress Progress { get; set; }

        /// <summary>
        /// Gets the Task.
        /// </summary>
        public Task Task { get; private set; }

        /// <summary>
        /// Gets or sets the message to display to the user.
        /// </summary>
        public string Message { get; set; }
    }
}
