namespace Tekla
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Carries a running task and the progress it reports.
    /// </summary>
    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(Task task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }

            this.Task = task;
            this.Progress = Progress.None;
        }

        public Task Task { get; private set; }

        public Progress Progress { get; set; }
    }
}
