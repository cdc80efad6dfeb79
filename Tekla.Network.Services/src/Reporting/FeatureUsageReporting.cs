using System;
using Tekla.ArrowheadOnline.Client;
using Tekla.ArrowheadOnline.Client.ReportEntry;

namespace Tekla.Network.Services.Reporting
{
    // This class has decision making logic for other network sevice classes. This class is not exported anywhere.
    internal abstract class FeatureUsageReporting : UsageReportingBase
    {
        #region Methods

        /// <summary>
        /// Builds one usage entry and queues it. Send failures are swallowed by the base class.
        /// </summary>
        public void ReportFeatureUsage(Guid licensedItemId, string category, string action, string description, int count)
        {
            var reportEntry = new UsageReportEntry
            {
                LicensedItemId = licensedItemId,
                Category = category,
                Action = action,
                Description = description,
                Count = count
            };

            PostReportEntry(reportEntry);
        }

        #endregion
    }
}
