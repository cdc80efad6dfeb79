/*
 * Runs project and model management over a Session: creating and reopening projects, adding IFC
 * models that are copied into the project's files folder, replacing a model, cancelling a copy,
 * moving models between groups, removing projects and loading an unreadable project. AddGroup puts
 * each new group at the end of the root groups, so groups keep the order they were made in. Each
 * test creates its own project first, because models, groups and notes belong to the active
 * project.
 */
namespace Tekla.Reviewer.ViewModel.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using Moq;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Models;
    using Tekla.Reviewer.ViewModel.Notes;
    using Tekla.Reviewer.ViewModel.Projects;
    using Tekla.Reviewer.ViewModel.Settings;
    using Xunit;

    public class ProjectsAndModelsTests
    {
        /// <summary>
        /// Header-only IFC2X3 text, written under several file names to serve as model sources.
        /// </summary>
        private const string Ifc =
            "ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');\n" +
            "FILE_NAME('beam.ifc','2024-01-01T00:00:00',('Ann'),('Office'),'Exporter 1.0','Modeller 21.0','');\n" +
            "FILE_SCHEMA(('IFC2X3'));\nENDSEC;\nDATA;\nENDSEC;\nEND-ISO-10303-21;\n";

        private readonly Session session = new Session();

        /// <summary>
        /// Adds the group to the project data and appends it to the current root groups rather than
        /// replacing them.
        /// </summary>
        private ModelGroup AddGroup(string name)
        {
            var group = new ModelGroup { Name = name };
            session.Data.ModelGroups.Add(group);
            session.Data.SetRootModelGroups(session.Data.GetRootModelGroups().Concat(new[] { group }).ToList());
            return group;
        }

        [Fact]
        public void ProjectIsCreatedOpenedAndGetsAModelThatIsThereWhenItOpensAgain()
        {
            var events = new List<string>();
            session.Management.Added += (s, e) => events.Add("added " + e.Project.Name);
            session.Management.Activated += (s, e) => events.Add("activated " + e.Project.Name);
            session.Management.Deactivated += (s, e) => events.Add("deactivated " + e.Project.Name);
            ModelFile added = null;
            // Captures the model file that the list reports as added, to compare with what Add
            // returns.
            session.Models.Added += (s, e) => added = e.ModelFile;
            // The unit settings read the application's resources when built, which need WPF; the list only hands them on.
            session.Models.Settings = (QuantityUnitSettings)FormatterServices.GetUninitializedObject(typeof(QuantityUnitSettings));
            // The model and note lists are hooked up before any project exists, so they follow
            // every switch below.
            session.Models.OnImportsSatisfied();
            var notes = new NoteList { ProjectData = session.Data, Principal = session.Data.Principal };
            notes.OnImportsSatisfied();

            // A new project becomes the active project straight away.
            var site = session.Management.Create("Site");
            Assert.Same(site, session.Data.ActiveProject);
            var group = AddGroup("Models");
            var source = Session.WriteFile("beam.ifc", Ifc);
            var modelFile = session.Models.Add(source, null);
            session.Data.Notes.Add(new Note { Topic = "Edge" });
            session.Data.Notes.Add(new Note { Topic = "Hole" });

            Assert.Same(modelFile, added);
            // The model is copied into the project's files folder; Location is the copy and
            // OriginalLocation keeps the source path.
            Assert.Equal(Path.Combine(site.FilesDirectoryPath, "beam.ifc"), modelFile.Location);
            Assert.True(File.Exists(modelFile.Location));
            Assert.Equal(source, modelFile.OriginalLocation);
            Assert.Equal(new[] { modelFile }, session.Data.GetChildModelFiles(group));

            var other = session.Management.Create("Site");
            // A second project with a name already in use gets the suffix " 1", and switching to
            // it empties the data and both lists.
            Assert.Equal("Site 1", other.Name);
            Assert.Empty(session.Data.ModelFiles);
            Assert.Empty(session.Models.Items);
            Assert.Null(session.Models.GetGroup(group));
            Assert.Empty(notes.Notes);
            session.Management.Open(site);

            // Each switch deactivates the old project before activating the new one, and Create
            // adds a project before activating it.
            Assert.Equal(new[] { "added Site", "activated Site", "added Site 1", "deactivated Site", "activated Site 1", "deactivated Site 1", "activated Site" }, events);
            var reopened = session.Data.ModelFiles.Single();
            Assert.Equal("beam.ifc", reopened.Name);
            Assert.Equal(new[] { reopened }, session.Data.GetChildModelFiles(session.Data.GetRootModelGroups().Single()));
            // The list shows the group row first, then the model row under it.
            Assert.Equal(new object[] { session.Data.GetRootModelGroups().Single(), reopened },
                session.Models.Items.Select(r => r is ModelListItem ? (object)((ModelListItem)r).ModelFile : ((ModelListItemGroup)r).ModelGroup));
            // Sorted, because the test does not fix the order the notes load in.
            Assert.Equal(new[] { "Edge", "Hole" }, notes.Notes.Select(n => n.Note.Topic).OrderBy(t => t));
        }

        [Fact]
        public void ModelAddedAgainReplacesTheCopyAndIsLoadedAgain()
        {
            session.Management.Create("Replace");
            AddGroup("Models");
            var source = Session.WriteFile("column.ifc", Ifc);
            var first = session.Models.Add(source, null);
            File.WriteAllText(source, Ifc + "\n");
            // Adding the same source again, with changed content, returns the same model file.
            var second = session.Models.Add(source, null);

            Assert.Same(first, second);
            Assert.Single(session.Data.ModelFiles);
            Assert.Equal(Ifc + "\n", File.ReadAllText(first.Location));
            // The old copy is unloaded once, so the new content is loaded on its next load.
            session.ModelParts.Verify(p => p.Remove(first), Times.Once());
        }

        [Fact]
        public void CancelledCopyAddsNothing()
        {
            var project = session.Management.Create("Cancelled");
            AddGroup("Models");
            // Cancelling AddingToFiles makes Add return null, with no model file and no copy on
            // disk.
            session.Models.AddingToFiles += (s, e) => e.Cancel = true;

            Assert.Null(session.Models.Add(Session.WriteFile("slab.ifc", Ifc), null));
            Assert.Empty(session.Data.ModelFiles);
            Assert.False(File.Exists(Path.Combine(project.FilesDirectoryPath, "slab.ifc")));
        }

        [Fact]
        public void ModelMovesToAnotherGroupAtThePlaceGiven()
        {
            session.Management.Create("Groups");
            var first = AddGroup("First");
            var a = session.Models.Add(Session.WriteFile("a.ifc", Ifc), null);
            var b = session.Models.Add(Session.WriteFile("b.ifc", Ifc), null);
            var second = AddGroup("Second");
            var c = session.Models.Add(Session.WriteFile("c.ifc", Ifc), null);

            session.Models.MoveToGroup(c, second, 0);
            session.Models.MoveToGroup(b, second, 0);
            // Trace: c to Second at 0, then b to Second at 0 gives [b, c], then c to First at 0
            // gives First [c, a] and Second [b].
            session.Models.MoveToGroup(c, first, 0);

            Assert.Equal(new[] { c, a }.Select(m => m.Name), session.Data.GetChildModelFiles(first).Select(m => m.Name));
            Assert.Equal(new[] { "b.ifc" }, session.Data.GetChildModelFiles(second).Select(m => m.Name));
        }

        [Fact]
        public void RemovalCanBeRefusedAndOtherwiseDeletesTheProject()
        {
            var project = session.Management.Create("Removed");
            bool refuse = true;
            var removed = new List<Project>();
            // Reads refuse on every Removing, so the first Remove is refused and the second goes
            // through.
            session.Management.Removing += (s, e) => e.Cancel = refuse;
            session.Management.Removed += (s, e) => removed.Add(e.Project);

            session.Management.Remove(project);
            Assert.Contains(project, session.Projects);
            refuse = false;
            session.Management.Remove(project);

            Assert.Equal(new[] { project }, removed);
            Assert.DoesNotContain(project, session.Projects);
            // A removal that goes through deletes the project folder and leaves no active project.
            Assert.False(Directory.Exists(project.DirectoryPath));
            Assert.Null(session.Data.ActiveProject);
        }

        [Fact]
        public void UnreadableProjectFolderIsLeftOutAndReportedAmongTheLoadErrors()
        {
            var project = session.Management.Create("Broken");
            // Saved and closed first, so the project file is on disk and no longer held open
            // before it is overwritten.
            session.Management.SaveAndClose();
            File.WriteAllText(project.GetPathToFile(), "not a project");
            // The error collector is hooked up before the load, so it sees the failure.
            var errors = new ProjectLoadImportErrors { ProjectManagement = session.Management };
            errors.OnImportsSatisfied();
            var shown = new List<string>();
            errors.ShowErrors += (s, e) => shown.Add(e.Message);

            session.Management.LoadProjectLibrary();

            Assert.DoesNotContain(session.Projects, p => p.Identifier == project.Identifier);
            Assert.True(errors.ShowAllProjectErrorsAndClear());
            // The first call shows the errors and clears them, so a second call has nothing to
            // show and returns false.
            Assert.False(errors.ShowAllProjectErrors());
            // One message, naming the broken project's folder.
            Assert.Contains(Path.GetFileName(project.DirectoryPath), Assert.Single(shown));
        }
    }
}
