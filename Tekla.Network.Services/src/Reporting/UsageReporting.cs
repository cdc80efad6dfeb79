/*
 * Turns application-session, project and model lifecycle notifications into report entries and
 * hands each one to the inherited PostReportEntry. Session methods post one ClientSessionEvent
 * each, and project methods post one ProjectEvent each. Adding or removing a model posts a
 * ProjectEvent followed by a ModelEvent; opening or closing a model posts only a ModelEvent. Only
 * the project-created and project-removed methods validate their argument; the others read fields
 * from the report object directly, so callers must pass a non-null report.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using Tekla.ArrowheadOnline.Client;
using Tekla.ArrowheadOnline.Client.ReportEntry;

namespace Tekla.Network.Services.Reporting
{
    /// <summary>
    /// A service provider class for usage reporting purpose.
    /// </summary>
    [Export(typeof(IUsageReporting))]
    internal sealed class UsageReporting : UsageReportingBase, IUsageReporting
    {
        #region IUsageReporting Members

        /// <summary>
        /// The culture is passed through as given, and only the start event carries one.
        /// </summary>
        public void ReportAppSessionStarted(CultureInfo cultureInfo)
        {
            PostReportEntry(new ClientSessionEvent()
            {
                EventType = ClientSessionEventType.AppSessionStarted,
                CultureInfo = cultureInfo
            });
        }

        /// <summary>
        /// The closing event carries only its event type, with no culture.
        /// </summary>
        public void ReportAppSessionClosed()
        {
            PostReportEntry(new ClientSessionEvent()
            {
                EventType = ClientSessionEventType.AppSessionClosed
            });
        }

        /// <summary>
        /// Reports when model was added (replaces the existing one).
        /// </summary>
        public void ReportModelAdded(ModelReport report)
        {
            // Two entries are posted per call, in this order: the project-level event first, then
            // the model-level event with the same ProjectId.
            PostReportEntry(new ProjectEvent()
            {
                EventType = ProjectEventType.AddModelToProject,
                ProjectId = report.ProjectId
            });
            // This entry includes AuthoredWith, which the removal entry leaves out; the model
            // identifier, author and format are sent only when a model is opened.
            PostReportEntry(new ModelEvent()
            {
                EventType = ModelEventType.AddModelToProject,
                NumberOfObjects = report.NumberOfObjects,
                SpecialModel = report.IsSpecial,
                ProjectId = report.ProjectId,
                AuthoredWith = report.AuthoredWith
            });
        }

        /// <summary>
        /// Reports when model was removed.
        /// </summary>
        public void ReportModelRemoved(ModelReport report)
        {
            // Mirrors ReportModelAdded, using the removal event types for both the project entry
            // and the model entry.
            PostReportEntry(new ProjectEvent()
            {
                EventType = ProjectEventType.RemoveModelFromProject,
                ProjectId = report.ProjectId
            });
            PostReportEntry(new ModelEvent()
            {
                EventType = ModelEventType.RemoveModelFromProject,
                NumberOfObjects = report.NumberOfObjects,
                SpecialModel = report.IsSpecial,
                ProjectId = report.ProjectId
            });
        }

        /// <summary>
        /// Reports when model was opened.
        /// </summary>
        public void ReportModelOpened(ModelReport report)
        {
            // The most detailed model entry. Besides the object count, special flag and project
            // id, it adds the model identifier, the authoring tool, the author, and ModelType sent
            // as ModelFormat.
            PostReportEntry(new ModelEvent()
            {
                EventType = ModelEventType.OpenModel,
                NumberOfObjects = report.NumberOfObjects,
                SpecialModel = report.IsSpecial,
                ProjectId = report.ProjectId,
                ModelIdentifier = report.ModelId,
                AuthoredWith = report.AuthoredWith,
                ModelAuthor = report.ModelAuthor,
                ModelFormat = report.ModelType,
            });
        }

        /// <summary>
        /// Reports when model was closed.
        /// </summary>
        public void ReportModelClosed(ModelReport report)
        {
            // Sends the same three fields as the removal entry: object count, special flag and
            // project id.
            PostReportEntry(new ModelEvent()
            {
                EventType = ModelEventType.CloseModel,
                NumberOfObjects = report.NumberOfObjects,
                SpecialModel = report.IsSpecial,
                ProjectId = report.ProjectId
            });
        }

        /// <summary>
        /// Reports when project was created.
        /// </summary>
        public void ReportProjectCreated(string projectId)
        {
            // An empty id is rejected as well as null, and both cases throw ArgumentNullException.
            if (string.IsNullOrEmpty(projectId))
            {
                throw new ArgumentNullException("projectId");
            }
            PostReportEntry(new ProjectEvent()
            {
                EventType = ProjectEventType.CreateProject,
                ProjectId = projectId
            });
        }

        /// <summary>
        /// Reports when project was removed.
        /// </summary>
        public void ReportProjectRemoved(string projectId)
        {
            // Same rule as for creation: a null or empty id throws before anything is posted.
            if (string.IsNullOrEmpty(projectId))
            {
                throw new ArgumentNullException("projectId");
            }
            PostReportEntry(new ProjectEvent()
            {
                EventType = ProjectEventType.DeleteProject,
                ProjectId = projectId
            });
        }

        /// <summary>
        /// Reports when project was opened.
        /// </summary>
        public void ReportProjectOpened(ProjectReport report)
        {
            // Opened and closed project entries carry NumberOfModels; created and removed entries
            // carry only the id.
            PostReportEntry(new ProjectEvent()
            {
                EventType = ProjectEventType.OpenProject,
                NumberOfModels = report.NumberOfModels,
                ProjectId = report.ProjectId
            });
        }

        /// <summary>
        /// Reports when project was closed.
        /// </summary>
        public void ReportProjectClosed(ProjectReport report)
        {
            // Same shape as the opened entry, differing only in its event type.
            PostReportEntry(new ProjectEvent()
            {
                EventType = ProjectEventType.CloseProject,
                NumberOfModels = report.NumberOfModels,
                ProjectId = report.ProjectId
            });
        }

        #endregion
    }
}
