/*
 * Starts work on the thread pool, chains continuations that run only after success, and runs a
 * continuation back on the synchronization context or WPF dispatcher the caller was on. The static
 * constructor registers a process-wide handler that marks every unobserved task exception as
 * observed. That handler takes effect from the first use of any member here.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Tekla
{
    public static class Async
    {
        static Async()
        {
            // Applies to tasks created anywhere in the process, not just those started through
            // this class.
            TaskScheduler.UnobservedTaskException += (s, e) => e.SetObserved();
        }

        #region Task Creators
        public static Task Run(Action action)
        {
            if (action == null) throw new ArgumentNullException("action");

            // The scheduler must be passed explicitly. Otherwise StartNew uses
            // TaskScheduler.Current, and inside a task running on a UI scheduler the action would
            // run on the UI thread.
            return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
        }
        public static Task<TResult> Run<TResult>(Func<TResult> action)
        {
            if (action == null) throw new ArgumentNullException("action");

            return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
        }
        public static Task Run(Action action, CancellationToken cancellationToken)
        {
            if (action == null) throw new ArgumentNullException("action");

            // If the token is already cancelled when the task would start, the action never runs
            // and the task ends Canceled.
            return Task.Factory.StartNew(action, cancellationToken, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
        }
        public static Task<TResult> Run<TResult>(Func<TResult> action, CancellationToken cancellationToken)
        {
            if (action == null) throw new ArgumentNullException("action");

            return Task.Factory.StartNew(action, cancellationToken, TaskCreationOptions.PreferFairness, TaskScheduler.Default);
        }
        #endregion Task Creators

        #region Chaining Tasks

        public static Task Then(this Task task, Action continuation)
        {
            if (task == null) throw new ArgumentNullException("task");
            if (continuation == null) throw new ArgumentNullException("continuation");

            // A faulted or cancelled antecedent skips the continuation and leaves the returned
            // task Canceled. The antecedent's exception therefore does not reach the returned
            // task.
            return task.ContinueWith(t => continuation(),
                TaskContinuationOptions.PreferFairness | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled);
        }

        public static Task Then<T>(this Task<T> task, Action<T> continuation)
        {
            if (task == null) throw new ArgumentNullException("task");
            if (continuation == null) throw new ArgumentNullException("continuation");

            // Reading t.Result cannot throw here, because the options let this run only after the
            // antecedent ran to completion.
            return task.ContinueWith(t => continuation(t.Result),
                TaskContinuationOptions.PreferFairness | TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled);
        }

        public static Task ContinueInCurrentContext(this Task task, Action<Task> continuation)
        {
            return task.ContinueInCurrentContext(continuation, CancellationToken.None);
        }
        public static Task ContinueInCurrentContext(this Task task, Action<Task> continuation, CancellationToken cancellationToken)
        {
            if (task == null) throw new ArgumentNullException("task");
            if (continuation == null) throw new ArgumentNullException("continuation");

            // The context is captured now, on the calling thread, not when the antecedent
            // finishes. This must be called from the thread whose context should run the
            // continuation.
            var context = SynchronizationContext.Current;
            if (context == null)
                throw new InvalidOperationException("SynchronizationContext.Current is null for the current thread. Use SynchronizationContext.SetSynchronizationContext().");

            // The continuation runs whatever the antecedent's outcome and receives it, so it can
            // inspect Status or Exception. Send blocks the pool thread until the context has run
            // it.
            return task.ContinueWith(t => context.Send(arg => continuation(t), null), cancellationToken, TaskContinuationOptions.PreferFairness, TaskScheduler.Default);
        }

        public static Task ContinueInCurrentContext<TResult>(this Task<TResult> task, Action<Task<TResult>> continuation)
        {
            return task.ContinueInCurrentContext(continuation, CancellationToken.None);
        }
        public static Task ContinueInCurrentContext<TResult>(this Task<TResult> task, Action<Task<TResult>> continuation, CancellationToken cancellationToken)
        {
            if (task == null) throw new ArgumentNullException("task");
            if (continuation == null) throw new ArgumentNullException("continuation");

            var context = SynchronizationContext.Current;
            if (context == null)
                throw new InvalidOperationException("SynchronizationContext.Current is null for the current thread. Use SynchronizationContext.SetSynchronizationContext().");

            return task.ContinueWith(t => context.Send(arg => continuation(t), null), cancellationToken, TaskContinuationOptions.PreferFairness, TaskScheduler.Default);
        }

        #endregion Chaining Tasks

        /// <summary>
        /// Invoke an action on the dispatcher (if there is one).
        /// </summary>
        /// <remarks>
        /// This method is for situations where you have a statement that you want to execute but it's not crucial to wait for it to complete.
        /// If it's not crucial to wait for an action to complete, use this method to do so, as it will generally result in snappier performance.
        /// </remarks>
        /// <param name="dispatcherObject">The dispatcher object.</param>
        /// <param name="action">The action to perform in the other thread.</param>
        /// <param name="priority">The priority of the dispatcher.  Defaults to Background.</param>
        /// <returns>DispatcherOperation.</returns>
        public static DispatcherOperation InvokeLater(this DispatcherObject dispatcherObject, Action action, DispatcherPriority priority = DispatcherPriority.Background)
        {
            // With no dispatcher, the action runs at once on the calling thread, the priority is
            // ignored and null is returned, so callers must not count on getting an operation
            // object.
            if (null != dispatcherObject && null != dispatcherObject.Dispatcher)
                return dispatcherObject.Dispatcher.BeginInvoke(action, priority);
            else
            {
                action();
                return null;
            }
        }
    }
}
