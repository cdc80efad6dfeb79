namespace Tekla.Reviewer.ViewModel.Tests
{
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.IO;
    using System.Linq;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.Services.Importers;
    using Tekla.Reviewer.ViewModel.Projects;
    using Xunit;

    /// <summary>
    /// The sample project shipped in the application's Samples folder, installed at the first
    /// start after the configuration run.
    /// </summary>
    public sealed class SampleProjectTests
    {
        [Fact]
        public void ScheduledSampleIsImportedWithItsModelNoteAndView()
        {
            var session = new Session();
            var services = typeof(Importer).Assembly;
            var container = new CompositionContainer(new TypeCatalog(typeof(Importer), services.GetType("Tekla.Reviewer.Services.Importers.ProjectImporter", true)));
            container.ComposeExportedValue(session.Projects);
            session.Management.Importer = container.GetExportedValue<IImporting>();
            Project sample = null;
            session.Management.Added += (s, e) => sample = e.Project;

            SamplesInstaller.ScheduleInstallOnNextStartup();
            session.Management.LoadProjectLibrary();
            session.Management.Open(sample);

            Assert.Equal("Sample pavilion", sample.Name);
            Assert.True(File.Exists(session.Data.ModelFiles.Single().Location));
            Assert.NotEmpty(session.Data.Notes.Single().Text);
            Assert.Equal("Pavilion from the south-west", session.Data.Views.Single().Name);
        }
    }
}
