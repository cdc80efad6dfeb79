using System.Globalization;

namespace Tekla.Network.Services.Reporting
{
    /// <summary>
    /// Reporting interface for reporting Viewer usages to backend.
    /// </summary>
    public interface IUsageReporting
    {
        /// <summary>
        /// Report when the app session has been started.
        /// </summary>
        /// <param name="cultureInfo">The application session's culture info.</param>
        void ReportAppSessionStarted(CultureInfo cultureInfo);

        /// <summary>
        /// Report when the app session has been closed.
        /// </summary>
        void ReportAppSessionClosed();

        /// <summary>
        /// Report when a new model has been added.
        /// </summary>
        /// <param name="report">The report contents.</param>
        void ReportModelAdded(ModelReport report);

        /// <summary>
        /// Report when a model has been removed.
        /// </summary>
        /// <param name="report">The report contents.</param>
        void ReportModelRemoved(ModelReport report);

        /// <summary>
        /// Report when a model has been opened.
        /// </summary>
        /// <param name="report">The report contents.</param>
        void ReportModelOpened(ModelReport report);

        /// <summary>
        /// Report when a model has been closed.
        /// </summary>
        /// <param name="report">The report contents.</param>
        void ReportModelClosed(ModelReport report);

        /// <summary>
        /// Report when a project has been created.
        /// </summary>
        /// <param name="projectId">The id of the project created</param>
        void ReportProjectCreated(string projectId);

        /// <summary>
        /// Report when a project has been removed.
        /// </summary>
        /// <param name="projectId">The id of the removed project.</param>
        void ReportProjectRemoved(string projectId);

        /// <summary>
        /// Report when a project has been opened.
        /// </summary>
        /// <param name="report">The report contents.</param>
        void ReportProjectOpened(ProjectReport report);

        /// <summary>
        /// Report when a project has been closed.
        /// </summary>
        /// <param name="report">The report contents.</param>
        void ReportProjectClosed(ProjectReport report);           
    }
}
