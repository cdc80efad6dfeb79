namespace Tekla.Reviewer.ViewModel.FeatureInteraction
{
    using System;
    using System.ComponentModel.Composition;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using Tekla.Network.Services.Reporting;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Models;
    using Tekla.Reviewer.ViewModel.Notes;
    using Tekla.Reviewer.ViewModel.Projects;
    using Tekla.Reviewer.ViewModel.Settings;
    using Tekla.WPF;
    using Tekla.WPF.Composition;

    /// <summary>
    /// Handles usage reporting.
    /// </summary>
    [SystemComponent]
    internal class UsageReporter : IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Gets or sets the project data.
        /// </summary>
        /// <value>
        /// The project data.
        /// </value>
        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { private get; set; }

        /// <summary>
        /// Gets or sets the model list.
        /// </summary>
        /// <value>
        /// The model list.
        /// </value>
        [Import(typeof(ModelList))]
        public ModelList ModelList { get; set; }

        /// <summary>
        /// Gets or sets the model parts.
        /// </summary>
        /// <value>
        /// The model parts.
        /// </value>
        [Import(typeof(IModelParts))]
        public IModelParts ModelParts { get; set; }

        /// <summary>
        /// Gets or sets the usage reporting.
        /// </summary>
        /// <value>
        /// The usage reporting.
        /// </value>
        [Import(typeof(IUsageReporting))]
        public IUsageReporting UsageReporting { get; set; }

        /// <summary>
        /// Gets or sets the project management.
        /// </summary>
        /// <value>
        /// The project management.
        /// </value>
        [Import(typeof(ProjectManagement))]
        public ProjectManagement ProjectManagement { get; set; }

        /// <summary>
        /// Gets or sets the project packaging.
        /// </summary>
        /// <value>
        /// The project packaging.
        /// </value>
        [Import(typeof(ProjectPackaging))]
        public ProjectPackaging ProjectPackaging { get; set; }

        /// <summary>
        /// Gets or sets the note packaging.
        /// </summary>
        /// <value>
        /// The note packaging.
        /// </value>
        [Import(typeof(NotePackaging))]
        public NotePackaging NotePackaging { get; set; }

        /// <summary>
        /// Gets or sets the application settings.
        /// </summary>
        /// <value>
        /// The application settings.
        /// </value>
        [Import(typeof(ApplicationSettings))]
        public ApplicationSettings ApplicationSettings { get; set; }

        /// <summary>
        /// Gets or sets the clash usage reporting.
        /// </summary>
        /// <value>
        /// The clash usage reporting.
        /// </value>
        [Import(typeof(IClashUsageReporting))]
        public IClashUsageReporting ClashUsageReporting { get; set; }

        /// <summary>
        /// Gets or sets the note usage reporting.
        /// </summary>
        /// <value>
        /// The note usage reporting.
        /// </value>
        [Import(typeof(INoteUsageReporting))]
        public INoteUsageReporting NoteUsageReporting { get; set; }

        /// <summary>
        /// Gets or sets the project usage reporting.
        /// </summary>
        /// <value>
        /// The project usage reporting.
        /// </value>
        [Import(typeof(IProjectUsageReporting))]
        public IProjectUsageReporting ProjectUsageReporting { get; set; }

        #region IPartImportsSatisfiedNotification Members

        /// <summary>
        /// Wires every report source once; handlers are never detached and live for the
        /// application's lifetime.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // The model count is read when the event fires, so it reflects the project just
            // activated.
            ProjectManagement.Activated += (s, e) => UsageReporting.ReportProjectOpened(new ProjectReport(ProjectData.ModelFiles.Count(), e.Project.Identifier));
            // Reported on Deactivating rather than after, while the model files still belong to
            // the closing project.
            ProjectManagement.Deactivating += (s, e) => UsageReporting.ReportProjectClosed(new ProjectReport(ProjectData.ModelFiles.Count(), e.Project.Identifier));
            ProjectManagement.Added += (s, e) => UsageReporting.ReportProjectCreated(e.Project.Identifier);
            ProjectManagement.Removed += (s, e) => UsageReporting.ReportProjectRemoved(e.Project.Identifier);
            ModelParts.Loaded += (s, e) =>
                {
                    // Files without an extension give an empty string, not null; the fallback
                    // covers only a null file name.
                    var extension = Path.GetExtension(e.Value.ReferenceFile.FileName) ?? "unknown";

                    // The model is counted as the active project's, and the latest fingerprint is
                    // sent, or null when there is none.
                    UsageReporting.ReportModelOpened(new ModelReport(e.Value.ReferenceObjects.Count(), false, ProjectManagement.ActiveProject.Identifier, e.Value.ModelFile.Fingerprints.LastOrDefault(), e.Value.ModelFile.Author, e.Value.ModelFile.AuthoredWith, extension.ToLower()));
                };
            ProjectPackaging.Exported += (s, e) => ProjectUsageReporting.ExportedAsTbp();
            ProjectData.Constraints.AddCollectionChangedHandler((s, e) =>
                {
                    // Only added rules count; removals, moves and resets are not reported.
                    if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
                    {
                        ClashUsageReporting.NewRuleCreated();
                    }
                });
            NotePackaging.Exported += (s, e) =>
                {
                    // Only File and Email exports are reported; any other mode sends nothing.
                    if (e.ExportMode == NoteExportMode.File)
                    {
                        NoteUsageReporting.BcfExportedAsFile(e.NumberOfNotes);
                    }

                    if (e.ExportMode == NoteExportMode.Email)
                    {
                        NoteUsageReporting.BcfExportedAsEmail(e.NumberOfNotes);
                    }
                };
        }

        #endregion

        /// <summary>
        /// Reports the session started.
        /// </summary>
        [StartupMethod]
        public void ReportSessionStarted()
        {
            // An unknown or malformed locale code makes the CultureInfo constructor throw here; with
            // no settings loaded the user interface culture is reported.
            var locale = ApplicationSettings.LanguageLocaleCode == null ? CultureInfo.CurrentUICulture : new CultureInfo(ApplicationSettings.LanguageLocaleCode);
            UsageReporting.ReportAppSessionStarted(locale);
        }

        /// <summary>
        /// Reports the session closed.
        /// </summary>
        [ShutdownMethod]
        public void ReportSessionClosed()
        {
            UsageReporting.ReportAppSessionClosed();
        }
    }
}
