/*
 * Reports a project export as a feature-usage entry under the Project category with count -1. Any
 * failure to queue the entry is logged by the reporting base and not thrown.
 */
using System;
using System.ComponentModel.Composition;

namespace Tekla.Network.Services.Reporting
{
    [Export(typeof(IProjectUsageReporting))]
    internal sealed class ProjectUsageReporting : FeatureUsageReporting, IProjectUsageReporting
    {
        #region Constants

        private const string Group = "Project";

        #endregion

        #region Static fields

        private static readonly Guid FeatureGuid = new Guid("{dddd2049-2ebc-4200-889d-866fc82e6cff}");

        #endregion

        public void ExportedAsTbp()
        {
            ReportFeatureUsage(FeatureGuid, Group, "Project exported as tbp file", string.Empty, -1);
        }
    }
}
