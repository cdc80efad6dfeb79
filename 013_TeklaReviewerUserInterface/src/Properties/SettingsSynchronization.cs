namespace Tekla.Reviewer.UserInterface.Properties
{
    using System.ComponentModel.Composition;
    using Tekla.Reviewer.ViewModel.Settings;
    using Tekla.WPF.Composition;

    /// <summary>
    /// Carries the user's stored settings into the view model's settings when the parts are
    /// composed (before any startup method reads them) and stores them back at shutdown.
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

        public void OnImportsSatisfied()
        {
            var settings = Settings.Default;
            ApplicationSettings.LanguageLocaleCode = settings.LanguageLocaleCode;
            ApplicationSettings.EnableHighlight = settings.EnableHighlight;
            MainWindowSettings.WindowState = settings.WindowState;
            WorkspaceViewSettings.LeftPanelWidth = settings.LeftPanelWidth;
            WorkspaceViewSettings.RightPanelWidth = settings.RightPanelWidth;
            WorkspaceViewSettings.ViewStripHeight = settings.ViewStripHeight;
        }

        [ShutdownMethod]
        public void Save()
        {
            var settings = Settings.Default;
            settings.LanguageLocaleCode = ApplicationSettings.LanguageLocaleCode;
            settings.EnableHighlight = ApplicationSettings.EnableHighlight;
            settings.WindowState = MainWindowSettings.WindowState;
            settings.LeftPanelWidth = WorkspaceViewSettings.LeftPanelWidth;
            settings.RightPanelWidth = WorkspaceViewSettings.RightPanelWidth;
            settings.ViewStripHeight = WorkspaceViewSettings.ViewStripHeight;
            settings.Save();
        }
    }
}
