/*
 * Checks that a project's model and note survive a shutdown and a fresh start. The first Session
 * creates a project, a root group, a copied IFC model and a note, then runs each shutdown method
 * that ProjectManagement exports to MEF. A second Session reloads the project library and opens
 * the same project by its identifier. The test then expects the model and the note both in the
 * project data and in the model and note list view models.
 */
namespace Tekla.Reviewer.ViewModel.Tests
{
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Primitives;
    using System.Linq;
    using System.Runtime.Serialization;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Models;
    using Tekla.Reviewer.ViewModel.Notes;
    using Tekla.Reviewer.ViewModel.Settings;
    using Tekla.WPF.Composition;
    using Xunit;

    public class ProjectLifecycleTests
    {
        /// <summary>
        /// Minimal IFC2X3 text with a header and an empty DATA section, written to disk as the
        /// model file.
        /// </summary>
        private const string Ifc =
            "ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');\n" +
            "FILE_NAME('slab.ifc','2024-01-01T00:00:00',('Ann'),('Office'),'Exporter 1.0','Modeller 21.0','');\n" +
            "FILE_SCHEMA(('IFC2X3'));\nENDSEC;\nDATA;\nENDSEC;\nEND-ISO-10303-21;\n";

        [Fact]
        public void NoteAndModelOfTheOpenProjectAreThereAfterTheProgramShutsDownAndStartsAgain()
        {
            var session = new Session();
            var project = session.Management.Create("Exit");
            session.Data.ModelGroups.Add(new ModelGroup { Name = "Models" });
            // The group is made a root group, so the model added next has a group to go into.
            session.Data.SetRootModelGroups(session.Data.ModelGroups.ToList());
            session.Models.Add(Session.WriteFile("slab.ifc", Ifc), null);
            session.Data.Notes.Add(new Note { Topic = "Slab edge" });

            // The shutdown methods MEF exports from the part, as the application's shutdown runs them.
            var part = AttributedModelServices.CreatePart(session.Management);
            // Only exports with the shutdown contract are run, each through its own delegate.
            foreach (var export in part.ExportDefinitions.Where(e => e.ContractName == ShutdownMethodAttribute.ContractName))
                ((ShutdownMethod)((ExportedDelegate)part.GetExportedValue(export)).CreateDelegate(typeof(ShutdownMethod)))();

            var next = new Session();
            // Created without running its constructor; the model list only passes the settings on.
            next.Models.Settings = (QuantityUnitSettings)FormatterServices.GetUninitializedObject(typeof(QuantityUnitSettings));
            next.Models.OnImportsSatisfied();
            // The view models are hooked up before Open, so they fill from the project that opens.
            var notes = new NoteList { ProjectData = next.Data, Principal = next.Data.Principal };
            notes.OnImportsSatisfied();
            next.Management.LoadProjectLibrary();
            // The project is found by identifier in the library the new session loaded from disk.
            next.Management.Open(next.Projects[project.Identifier]);
            Assert.Equal("slab.ifc", next.Data.ModelFiles.Single().Name);
            Assert.Equal("Slab edge", next.Data.Notes.Single().Topic);
            Assert.Equal("slab.ifc", next.Models.Items.OfType<ModelListItem>().Single().ModelFile.Name);
            Assert.Equal("Slab edge", notes.Notes.Single().Note.Topic);
        }
    }
}
