/*
 * A form with a status strip that runs at most one background job. backgroundThread marks a job in
 * progress: ProcessBackground sets it and raises Busy, and the worker's finally queues
 * EndBackground, which clears it and raises Ready on the UI thread. RunOnUI routes every
 * status-strip update and the end-of-job step to the UI thread. Closing the form aborts a running
 * job.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Gardenor.Common.Controls
{
    /// <summary>
    /// Form with a status bar (message and progress) that runs one background job at a time.
    /// ShowMessage, ShowError and SetProgress may be called from the worker thread.
    /// </summary>
    public class BaseForm : Form
    {
        /// <summary>
        /// Non-null from ProcessBackground until EndBackground runs on the UI thread.
        /// </summary>
        private Thread backgroundThread;

        public BaseForm()
        {
            InitializeComponent();
            ErrorDialogEnabled = true;
        }

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public Status Status { get; private set; }

        /// <summary>
        /// When off, ShowError only shows the text in red and opens no dialog (unattended runs).
        /// </summary>
        public bool ErrorDialogEnabled { get; set; }

        /// <summary>
        /// True from the start of a job until its end has been handled on the UI thread.
        /// </summary>
        public bool IsBackgroundProcessing
        {
            get { return backgroundThread != null; }
        }

        public void ShowMessage(string message)
        {
            RunOnUI(delegate
            {
                statusLabel.ForeColor = SystemColors.ControlText;
                statusLabel.Text = message;
            });
        }

        public void ShowError(string message, bool showDialog)
        {
            RunOnUI(delegate
            {
                statusLabel.ForeColor = Color.Red;
                statusLabel.Text = message;
                if (showDialog && ErrorDialogEnabled)
                    MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            });
        }

        public void SetProgress(int value, int maximum)
        {
            RunOnUI(delegate
            {
                // Maximum is at least 1, so a maximum of 0 or less still gives a valid bar.
                progressBar.Maximum = Math.Max(maximum, 1);
                // Value is clamped into 0..Maximum. For example, value 12 with maximum 10 shows
                // 10, and -3 shows 0.
                progressBar.Value = Math.Max(0, Math.Min(value, progressBar.Maximum));
            });
        }

        public void ProcessBackground(ThreadStart work)
        {
            // The argument-less job is wrapped as an Action<object> that ignores its null
            // argument.
            ProcessBackground<object>(delegate { work(); }, null);
        }

        /// <summary>
        /// Starts work(arg) on a background thread unless a job is already running. The status is
        /// Busy until the job ends, is aborted or throws (the error is then shown).
        /// </summary>
        public void ProcessBackground<T>(Action<T> work, T arg)
        {
            // A second call while a job runs is ignored without notice.
            if (IsBackgroundProcessing)
                return;
            Thread thread = new Thread(delegate ()
            {
                try
                {
                    work(arg);
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception e)
                {
                    // Exceptions from the job are shown in red and, if ErrorDialogEnabled is set,
                    // in a dialog.
                    ShowError(e.Message, true);
                }
                finally
                {
                    // This runs however the job ends, so a new job can be started only after the
                    // UI thread has handled this step.
                    RunOnUI(EndBackground);
                }
            });
            // A background thread does not keep the process alive.
            thread.IsBackground = true;
            // The field is set and Busy is raised before Start, so the job cannot end before Busy
            // is reported.
            backgroundThread = thread;
            ChangeStatus(Status.Busy);
            thread.Start();
        }

        public void AbortBackgroundProcessing()
        {
            // A local copy is taken because EndBackground may clear the field on the UI thread at
            // any time.
            Thread thread = backgroundThread;
            if (thread != null && thread.IsAlive)
                thread.Abort();
        }

        protected virtual void OnStatusChanged(StatusChangedEventArgs e)
        {
            StatusChanged?.Invoke(this, e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            AbortBackgroundProcessing();
            base.OnFormClosing(e);
        }

        private void EndBackground()
        {
            backgroundThread = null;
            progressBar.Value = 0;
            ChangeStatus(Status.Ready);
        }

        private void ChangeStatus(Status status)
        {
            Status = status;
            OnStatusChanged(new StatusChangedEventArgs(status));
        }

        private void RunOnUI(MethodInvoker action)
        {
            // On the UI thread the action runs at once. From another thread it is queued without
            // waiting, and it is dropped once the form is disposed.
            if (!InvokeRequired)
                action();
            else if (!IsDisposed)
                BeginInvoke(action);
        }

        private void InitializeComponent()
        {
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.progressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.statusLabel, this.progressBar });
            this.statusStrip.Name = "statusStrip";
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Spring = true;
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progressBar
            // 
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(160, 16);
            // 
            // BaseForm
            // 
            this.Controls.Add(this.statusStrip);
            this.Name = "BaseForm";
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.ToolStripProgressBar progressBar;
    }
}
