namespace Tekla.Reviewer.ViewModel.Tests
{
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.Services.Importers;
    using Tekla.Reviewer.ViewModel.Models;
    using Tekla.Reviewer.ViewModel.Projects;
    using Tekla.Reviewer.ViewModel.Settings;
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
            session.Models.Settings = (QuantityUnitSettings)FormatterServices.GetUninitializedObject(typeof(QuantityUnitSettings));
            session.Models.OnImportsSatisfied();
            session.Management.Open(sample);

            Assert.Equal("Sample pavilion", sample.Name);
            Assert.True(File.Exists(session.Data.ModelFiles.Single().Location));
            Assert.NotEmpty(session.Data.Notes.Single().Text);
            Assert.NotEmpty(session.Data.Notes.Single().Topic);
            Assert.Equal("Pavilion from the south-west", session.Data.Views.Single().Name);

            // Opened by another user than the one who packed it, the model is in no group, so the first
            // open puts it in a group of the opening user's, as the project-switch part does (its handler
            // reads the group's name from the WPF resources, which Mono lacks, so that step is taken here).
            Assert.NotEqual(Session.UserId, sample.Owner);
            Assert.Empty(session.Data.ModelGroups);
            var group = new ModelGroup { Name = "Models" };
            session.Data.ModelGroups.Add(group);
            session.Data.UpdateLinks(LinkTypeNames.ModelFiles, group.Identifier, session.Data.ModelFiles.Select(f => f.Identifier));
            Assert.Equal("pavilion.ifc", session.Models.Items.OfType<ModelListItem>().Single().ModelFile.Name);
        }
    }
}
