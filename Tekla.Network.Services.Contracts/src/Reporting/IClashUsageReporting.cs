namespace Tekla.Network.Services.Reporting
{
    /// <summary>
    /// Clash specific usage reporting interface.
    /// </summary>
    public interface IClashUsageReporting
    {
        /// <summary>
        /// New rule created.
        /// </summary>
        void NewRuleCreated();
    }
}
