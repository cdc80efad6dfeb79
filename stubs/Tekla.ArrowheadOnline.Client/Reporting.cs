// Stand-in for the usage reporting part of the Tekla online service client: entries are dropped.
using Dorsavia.Diagnostics;

namespace Tekla.ArrowheadOnline.Client
{
    public static class Reporting
    {
        public static void QueueReportEntry(AbstractReportEntry reportEntry)
        {
        }
    }
}
