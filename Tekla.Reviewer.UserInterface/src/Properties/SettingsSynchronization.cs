namespace Tekla.Reviewer.UserInterface.Properties
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using Tekla.Reviewer.ViewModel.Projects;
    using Tekla.Reviewer.ViewModel.Settings;
    using Tekla.WPF.Composition;

    /// <summary>
    /// Carries the user's stored settings into the view model's settings when the parts are
    /// composed (before any startup method reads them) and stores them back at shutdown. A project's
    /// quantity units are read when it is activated and stored in it when it is deactivated.
    /// </summary>
    [SystemComponent]
    public sealed class SettingsSynchronization : IPartImportsSatisfiedNotification
    {
        [Import(typeof(ApplicationSettings))]
        public ApplicationSettings ApplicationSettings { get; set; }

        [Import(typeof(MainWindowSettings))]
        public MainWindowSettings MainWindowSettings { get; set; }

        [Import(typeof(WorkspaceViewSettings))]
        public WorkspaceViewSettings WorkspaceViewSettings { get; set; }

        [Import(typeof(QuantityUnitSettings))]
        public QuantityUnitSettings QuantityUnitSettings { get; set; }

        [Import(typeof(ProjectManagement))]
        public ProjectManagement ProjectManagement { get; set; }

        public void OnImportsSatisfied()
        {
            var settings = Settings.Default;
            ApplicationSettings.LanguageLocaleCode = settings.LanguageLocaleCode;
            ApplicationSettings.EnableHighlight = settings.EnableHighlight;
            MainWindowSettings.WindowState = settings.WindowState;
            WorkspaceViewSettings.LeftPanelWidth = settings.LeftPanelWidth;
            WorkspaceViewSettings.RightPanelWidth = settings.RightPanelWidth;
            WorkspaceViewSettings.ViewStripHeight = settings.ViewStripHeight;
            ProjectManagement.Activating += (s, e) => QuantityUnitSettings.LoadSettings(e.Project);
            ProjectManagement.Deactivating += (s, e) => QuantityUnitSettings.SaveSettings(e.Project);
        }

        [ShutdownMethod]
        public void Save()
        {
            var settings = Settings.Default;
            settings.LanguageLocaleCode = ApplicationSettings.LanguageLocaleCode;
            settings.EnableHighlight = ApplicationSettings.EnableHighlight;
            // A window closed from the taskbar while minimized would otherwise start minimized.
            settings.WindowState = MainWindowSettings.WindowState == WindowState.Minimized ? WindowState.Normal : MainWindowSettings.WindowState;
            settings.LeftPanelWidth = WorkspaceViewSettings.LeftPanelWidth;
            settings.RightPanelWidth = WorkspaceViewSettings.RightPanelWidth;
            settings.ViewStripHeight = WorkspaceViewSettings.ViewStripHeight;
            settings.Save();
        }
    }
}
