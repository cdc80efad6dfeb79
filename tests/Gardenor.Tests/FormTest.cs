/*
 * Helpers for the form tests. WaitReady polls a form until its background job ends, and
 * StatusLabel fetches the first item of the form's only status strip. The assembly attribute below
 * makes the test classes run one after another rather than in parallel.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Gardenor.Common.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gardenor.Tests
{
    static class FormTest
    {
        /// <summary>
        /// Pumps the form's messages until its background job has ended (at most 30 s).
        /// </summary>
        public static void WaitReady(BaseForm form)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (form.IsBackgroundProcessing && watch.Elapsed < TimeSpan.FromSeconds(30))
            {
                // DoEvents lets the form handle its queued messages while the test thread waits.
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // One last pump after the loop handles messages queued as the job finished. After 30 s
            // the assertion fails instead of the test hanging.
            Application.DoEvents();
            Assert.False(form.IsBackgroundProcessing);
        }

        public static ToolStripItem StatusLabel(Form form)
        {
            // Single throws unless the form holds exactly one StatusStrip.
            return form.Controls.OfType<StatusStrip>().Single().Items[0];
        }
    }
}
