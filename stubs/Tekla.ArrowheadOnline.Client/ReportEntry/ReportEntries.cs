// Stand-in for the usage report entries of the Tekla online service client (only their data).
using System;
using System.Globalization;
using Dorsavia.Diagnostics;

namespace Tekla.ArrowheadOnline.Client.ReportEntry
{
    public class UsageReportEntry : AbstractReportEntry
    {
        public Guid LicensedItemId { get; set; }
        public string Category { get; set; }
        public string Action { get; set; }
        public string Description { get; set; }
        public int Count { get; set; }
    }

    public enum ClientSessionEventType
    {
        AppSessionStarted,
        AppSessionClosed
    }

    public class ClientSessionEvent : AbstractReportEntry
    {
        public ClientSessionEventType EventType { get; set; }
        public CultureInfo CultureInfo { get; set; }
    }

    public enum ProjectEventType
    {
        AddModelToProject,
        RemoveModelFromProject,
        CreateProject,
        DeleteProject,
        OpenProject,
        CloseProject
    }

    public class ProjectEvent : AbstractReportEntry
    {
        public ProjectEventType EventType { get; set; }
        public string ProjectId { get; set; }
        public int NumberOfModels { get; set; }
    }

    public enum ModelEventType
    {
        AddModelToProject,
        RemoveModelFromProject,
        OpenModel,
        CloseModel
    }

    public class ModelEvent : AbstractReportEntry
    {
        public ModelEventType EventType { get; set; }
        public int NumberOfObjects { get; set; }
        public bool SpecialModel { get; set; }
        public string ProjectId { get; set; }
        public string ModelIdentifier { get; set; }
        public string AuthoredWith { get; set; }
        public string ModelAuthor { get; set; }
        public string ModelFormat { get; set; }
    }
}
