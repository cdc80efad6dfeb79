using System;
using Dorsavia.Diagnostics;
using Tekla.Diagnostics;
using A2O = Tekla.ArrowheadOnline.Client;

namespace Tekla.Network.Services.Reporting
{
    // This class has decision making logic for other network sevice classes. This class is not exported anywhere.
    internal abstract class UsageReportingBase : NetworkService
    {
        #region Methods

        protected void PostReportEntry(AbstractReportEntry reportEntry)
        {
            if (reportEntry == null)
            {
                throw new ArgumentNullException("reportEntry");
            }

            try
            {
                // Queues the entry for sending rather than waiting for a reply.
                CallOneWay(() => A2O.Reporting.QueueReportEntry(reportEntry));
            }
            catch (Exception ex)
            {
                DebugOutput.WriteLine(this, "Failed to send usage report: {0}", ex.Message);
            }
        }

        #endregion
    }
}
