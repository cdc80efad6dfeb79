namespace Tekla.Network.Services.Reporting
{
    /// <summary>
    /// Project specific usage reporting interface.
    /// </summary>
    public interface IProjectUsageReporting
    {
        /// <summary>
        /// Exported as Tekla Bim Project (.tbp).
        /// </summary>
        void ExportedAsTbp();
    }
}
