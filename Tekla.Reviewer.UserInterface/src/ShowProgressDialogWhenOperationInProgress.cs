namespace Tekla.Reviewer.UserInterface
{
    using System.ComponentModel.Composition;

    using Tekla.Reviewer.ViewModel.Shell;
    using Tekla.WPF.Composition;

    /// <summary>
    /// Shows a <see cref="ProgressDialog"/> for each operation reported to <see cref="OperationProgress"/>;
    /// the dialog closes when the operation's task ends.
    /// </summary>
    [SystemComponent]
    public sealed class ShowProgressDialogWhenOperationInProgress : IPartImportsSatisfiedNotification
    {
        [Import(typeof(OperationProgress))]
        public OperationProgress OperationProgress { get; set; }

        public void OnImportsSatisfied()
        {
            OperationProgress.OperationInProgress += (s, e) =>
            {
                // A task that has already ended would close the dialog before it is shown.
                if (!e.Task.IsCompleted)
                {
                    new ProgressDialog(e.Message, e.Task, e.Progress, e.CancellationTokenSource).ShowDialog();
                }
            };
        }
    }
}
