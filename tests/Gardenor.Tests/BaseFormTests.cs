/*
 * Checks BaseForm's single background job. A second request made while a job runs is dropped.
 * StatusChanged reports Busy and then Ready around each job that runs. Aborting ends the job and
 * still runs its finally block. An exception thrown by the job ends up as red text in the status
 * strip. Each test creates the form's window handle and then waits through FormTest.WaitReady,
 * which pumps the form's messages until the job is over.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Gardenor.Common.Controls;
using Xunit;

namespace Gardenor.Tests
{
    public class BaseFormTests
    {
        [Fact]
        public void OnlyOneJobRunsAtATime()
        {
            using (BaseForm form = new BaseForm())
            {
                // Reading Handle makes WinForms create the window handle, although the form is
                // never shown.
                IntPtr handle = form.Handle;
                List<Status> statuses = new List<Status>();
                form.StatusChanged += (s, e) => statuses.Add(e.Status);
                ManualResetEvent release = new ManualResetEvent(false);
                int runs = 0;

                // The first job blocks on release, so the second call reaches a busy form. The
                // count ending at 1 shows that the call was dropped rather than queued.
                form.ProcessBackground(() => { Interlocked.Increment(ref runs); release.WaitOne(); });
                form.ProcessBackground(() => Interlocked.Increment(ref runs));
                Assert.True(form.IsBackgroundProcessing);
                Assert.Equal(Status.Busy, form.Status);
                release.Set();
                FormTest.WaitReady(form);
                Assert.Equal(1, runs);

                // The generic overload hands 10 to the job, so the count goes 1 + 10 = 11. The
                // status list has one Busy/Ready pair for each job that ran and none for the
                // dropped call.
                form.ProcessBackground<int>(n => Interlocked.Add(ref runs, n), 10);
                FormTest.WaitReady(form);
                Assert.Equal(11, runs);
                Assert.Equal("Busy Ready Busy Ready", string.Join(" ", statuses));
            }
        }

        [Fact]
        public void AbortEndsTheJobAndFreesTheForm()
        {
            using (BaseForm form = new BaseForm())
            {
                IntPtr handle = form.Handle;
                bool cleanedUp = false;
                ManualResetEvent started = new ManualResetEvent(false);
                form.ProcessBackground(() =>
                {
                    try { started.Set(); Thread.Sleep(Timeout.Infinite); }
                    finally { cleanedUp = true; }
                });
                // Waiting for started places the abort inside the try block, so the finally block
                // runs and sets cleanedUp.
                started.WaitOne();
                form.AbortBackgroundProcessing();
                FormTest.WaitReady(form);
                Assert.True(cleanedUp);
                Assert.Equal(Status.Ready, form.Status);
                // A second abort, made with no job running, must return without throwing.
                form.AbortBackgroundProcessing();
            }
        }

        [Fact]
        public void AFailingJobShowsItsError()
        {
            using (BaseForm form = new BaseForm())
            {
                IntPtr handle = form.Handle;
                // With the dialog turned off, the test reads the error only from the status label.
                form.ErrorDialogEnabled = false;
                form.ProcessBackground(() => { throw new InvalidOperationException("device lost"); });
                FormTest.WaitReady(form);
                Assert.Equal("device lost", FormTest.StatusLabel(form).Text);
                Assert.Equal(Color.Red, FormTest.StatusLabel(form).ForeColor);
                Assert.Equal(Status.Ready, form.Status);
            }
        }
    }
}
