/*
 * Reports note and BCF export usage as feature-usage entries under the Notes category, all sharing
 * one feature id. Sending goes through the reporting base, which logs and swallows failures.
 */
using System;
using System.ComponentModel.Composition;

namespace Tekla.Network.Services.Reporting
{
    [Export(typeof(INoteUsageReporting))]
    internal sealed class NoteUsageReporting : FeatureUsageReporting, INoteUsageReporting
    {
        #region Constants

        private const string Group = "Notes";

        #endregion

        #region Static fields

        private static readonly Guid FeatureGuid = new Guid("{bcae2049-2ebc-4200-889d-866fc82e6cff}");

        #endregion

        /// <summary>
        /// The number of exported notes is passed as the entry's count. The single-event report
        /// below passes -1 instead.
        /// </summary>
        public void BcfExportedAsFile(int numberOfNotes)
        {
            ReportFeatureUsage(FeatureGuid, Group, "Bcf created as file", string.Empty, numberOfNotes);
        }

        public void BcfExportedAsEmail(int numberOfNotes)
        {
            ReportFeatureUsage(FeatureGuid, Group, "Bcf created as email", string.Empty, numberOfNotes);
        }

        public void PublicNoteCreated()
        {
            ReportFeatureUsage(FeatureGuid, Group, "New public note created", string.Empty, -1);
        }
    }
}
