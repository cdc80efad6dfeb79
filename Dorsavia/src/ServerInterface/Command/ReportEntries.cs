/*
 * Command that collects diagnostic report entries into a list serialized as a one-to-many
 * relation. Entries can only be appended through AddReportEntry, and the readonly list is never
 * replaced.
 */
using System.Collections.Generic;
using Dorsavia.Commands;
using Dorsavia.Diagnostics;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class ReportEntries : Commands.Command
    {
        [SerializableField("reportEntries", SerializableFieldRelation.OneToMany)]
        private readonly IList<AbstractReportEntry> _reportEntries = new System.Collections.Generic.List<AbstractReportEntry>();

        public ReportEntries()
        {
        }

        public void AddReportEntry(AbstractReportEntry reportEntry)
        {
            _reportEntries.Add(reportEntry);
        }
    }
}
