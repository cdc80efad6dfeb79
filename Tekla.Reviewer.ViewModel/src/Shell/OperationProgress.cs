/*
 * Lets code announce a running task by raising OperationInProgress with the task, a message,
 * progress reporting and an optional cancellation source, for a subscriber to present. It is
 * exported under its own type for composition. Both overloads build the same event data, and a
 * missing progress argument becomes Progress.None.
 */
namespace Tekla.Reviewer.ViewModel.Shell
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading;
    using System.Threading.Tasks;
    using Tekla;

    [Export(typeof(OperationProgress))]
    public sealed class OperationProgress
    {
        /// <summary>
        /// The cancellation source is passed through as given and may stay null.
        /// </summary>
        public void ShowOperationProgress(string text, Task task, Progress progress = null, CancellationTokenSource cancellationTokenSource = null)
        {
            if (progress == null)
            {
                progress = Progress.None;
            }

            OperationInProgress.Raise(this, new TaskInProgressEventArgs(task)
            {
                Progress = progress,
                CancellationTokenSource = cancellationTokenSource,
                Message = text
            });
        }

        /// <summary>
        /// Generic overload for tasks with results; the task is handed on as a plain Task, so its
        /// result type plays no part.
        /// </summary>
        public void ShowOperationProgress<TResult>(string text, Task<TResult> task, Progress progress = null, CancellationTokenSource cancellationTokenSource = null)
        {
            if (progress == null)
            {
                progress = Progress.None;
            }

            OperationInProgress.Raise(this, new TaskInProgressEventArgs(task)
            {
                Progress = progress,
                CancellationTokenSource = cancellationTokenSource,
                Message = text
            });
        }

        public event EventHandler<TaskInProgressEventArgs> OperationInProgress;
    }
}
