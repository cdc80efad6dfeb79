/*
 * Reports clash-rule usage as a feature-usage entry under the Clash category. Posting is queued
 * through the reporting base, which logs and swallows any failure, so callers never see an error.
 */
using System;
using System.ComponentModel.Composition;

namespace Tekla.Network.Services.Reporting
{
    [Export(typeof(IClashUsageReporting))]
    internal sealed class ClashUsageReporting : FeatureUsageReporting, IClashUsageReporting
    {
        #region Constants

        private const string Group = "Clash";

        #endregion

        #region Static fields

        private static readonly Guid FeatureGuid = new Guid("{bbbe2049-2ebc-4200-889d-866fc82e6cff}");

        #endregion

        public void NewRuleCreated()
        {
            ReportFeatureUsage(FeatureGuid, Group, "New rule created", string.Empty, -1);
        }
    }
}
