using System.Threading;
using System.Threading.Tasks;

namespace Tekla
{
    /// <summary>
    /// A progress callback to use in a tasks or background processing implementation.
    /// </summary>
    /// <param name="task">
    /// The task in which progress is being reported.
    /// </param>
    /// <param name="progress">
    /// An object describing the progress that is being made in the task.
    /// </param>
    /// <param name="cancellationTokenSource">
    /// A cancellation token that can be used to cancel the task in progress.
    /// </param>
    public delegate void ProgressCallback(
        Task task,
        Progress progress, 
        CancellationTokenSource cancellationTokenSource);

    /// <summary>
    /// A progress callback to use in a tasks or background processing implementation.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the task immutable inputs.
    /// </typeparam>
    /// <param name="argument">
    /// An immutable object to pass into a task.
    /// </param>
    /// <param name="task">
    /// The task in which progress is being reported.
    /// </param>
    /// <param name="progress">
    /// An object describing the progress that is being made in the task.
    /// </param>
    /// <param name="cancellationTokenSource">
    /// A cancellation token that can be used to cancel the task in progress.
    /// </param>
    public delegate void ProgressCallback<T>(
        T argument, 
        Task task, 
        Progress progress,
        CancellationTokenSource cancellationTokenSource);
}
