/*
 * Adds a Project to TaskInProgressEventArgs. The base constructor receives the task first, and a
 * null project then throws ArgumentNullException.
 */
using System;
using System.Threading.Tasks;
using Tekla.Reviewer.ViewModel;
using Tekla.Reviewer.Primitives;
using System.Windows;

namespace Tekla.Reviewer.ViewModel.Projects
{
    public class ProjectTaskEventArgs : TaskInProgressEventArgs
    {
        public ProjectTaskEventArgs( Project project, Task task) : base(task)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            Project = project;
        }

        public Project Project { get; private set; }
    }
}
