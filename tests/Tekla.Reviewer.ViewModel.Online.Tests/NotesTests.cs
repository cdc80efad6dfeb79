/*
 * Runs a note through its life on the project services: it is created and commented in its editor,
 * shown in the note list, exported to a BCF zip, read back with the BCF library, and removed. The
 * static constructor points the per-user data variables at a fresh temp folder and deletes that
 * folder when the domain unloads. Compose builds the services from a fixed list of type names,
 * plus the Library assembly and the signed-in principal.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using Moq;
using Tekla.Bcf;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Principal;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Primitives.Logic;
using Tekla.Reviewer.Services.Importers;
using Tekla.Reviewer.ViewModel.Notes;
using Xunit;

namespace Tekla.Reviewer.ViewModel.Online.Tests
{
    public class NotesTests
    {
        /// <summary>
        /// A new GUID per run keeps runs from sharing project data.
        /// </summary>
        private static readonly string DataHome = Path.Combine(Path.GetTempPath(), "reviewer-notes-tests-" + Guid.NewGuid().ToString("N"));

        static NotesTests()
        {
            // Both variables point at the temp folder, so per-user data resolved through either
            // one lands there.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", DataHome);
            Directory.CreateDirectory(DataHome);
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(DataHome, true);
        }

        /// <summary>
        /// The project services and the BCF import and export the application composes, for a
        /// signed-in user.
        /// </summary>
        private static CompositionContainer Compose(ITeklaPrincipal principal)
        {
            var services = typeof(IFileImporter).Assembly;
            // Names are relative to the services namespace. GetType with true throws if a name
            // does not resolve, so setup fails early.
            var parts = new[] { "Importers.Importer", "Importers.BcfZipFileImporter", "Exporters.ExporterProvider", "Exporters.NoteExporter", "ModelParts", "Issues", "ReferenceObjectCache" };
            var container = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(Library<>).Assembly),
                new TypeCatalog(parts.Select(name => services.GetType("Tekla.Reviewer.Services." + name, true)))));
            // Added as an export so that parts importing the current user receive this principal.
            container.ComposeExportedValue(principal);
            return container;
        }

        [Fact]
        public void ANoteWithACommentIsWrittenToBcfAndRemovedWithItsComment()
        {
            var identity = Mock.Of<ITeklaIdentity>(i => i.Identifier == "user-1" && i.DisplayName == "Ann");
            var principal = Mock.Of<ITeklaPrincipal>(p => p.Identity == identity);
            var container = Compose(principal);
            var data = container.GetExportedValue<IProjectData>();
            var projects = container.GetExportedValue<IProjects>();
            var project = new Project { Name = "Site" };
            projects.Create(project);
            projects.Open(project, null, CancellationToken.None);
            // DefaultValue.Mock makes every unset interface property return a mock, so Objects can
            // be fetched and given an empty selection.
            var workspace = new Mock<IWorkspace> { DefaultValue = DefaultValue.Mock };
            Mock.Get(workspace.Object.Objects).Setup(o => o.Selected).Returns(Enumerable.Empty<ReferenceObject>());
            var list = new NoteList { ProjectData = data, Principal = principal };
            // Called by hand because the list is built directly rather than composed.
            list.OnImportsSatisfied();

            var note = new Note();
            var editor = new NoteVM(note, null, identity, workspace.Object, data, null);
            Assert.True(editor.IsNew);
            // A note with no text cannot be ended; the text is set first.
            Assert.False(editor.EndEditCommand.CanExecute(null));
            editor.Text = "Beam clashes with the duct";
            // Ending the edit stores the note. Its owner comes out as the identifier of the
            // identity passed to the editor.
            editor.EndEditCommand.Execute(null);
            editor.NewComment.Text = "Moved the duct";
            editor.NewComment.SaveCommand.Execute(null);

            Assert.Equal(NoteEditState.NotModified, editor.State);
            Assert.Equal("user-1", data.Notes.Single().Owner);
            Assert.Equal(1, list.Notes.Single().CommentsCount);
            // Both the group and the note are expanded so the comment appears as a row in Items.
            list.NoteGroups.Single().IsExpanded = true;
            list.Notes.Single().IsExpanded = true;
            Assert.Equal("Moved the duct", list.Items.OfType<CommentItem>().Single().Comment.Text);
            // "duct" is in both the note and its comment, "pipe" in neither.
            Assert.True(list.Notes.Single().MatchAll("duct") && !list.Notes.Single().MatchAll("pipe"));

            var path = Path.Combine(DataHome, "notes.bcfzip");
            // Exactly one exporter must support a note; it writes the zip into the temp folder.
            container.GetExportedValue<IExporting>().GetSupportedExporters(new object[] { note }).Single().Export(new[] { note }, project, path);
            using (var stream = File.OpenRead(path))
            {
                // The services' BCF import reads the application's string resources (WPF), so the
                // file is read back with the BCF library.
                var topic = BcfFile.Read(stream, null, CancellationToken.None).Single();
                // The topic's GUID is the note's ShortIdentifier. The note's own text comes first
                // among the topic's comments, ahead of the saved comment.
                Assert.Equal(note.ShortIdentifier, topic.Markup.Topic.Guid);
                Assert.Equal(new[] { "Beam clashes with the duct", "Moved the duct" }, topic.Markup.Comment.Select(c => c.Comment1));
                // The author of the second comment is the identity's display name, not its
                // identifier.
                Assert.Equal("Ann", topic.Markup.Comment[1].Author);
            }

            // Removing the note must also remove its comment, drop it from the list, and mark the
            // still-open editor as Deleted.
            new NoteManagement { ProjectData = data }.Remove(note);

            Assert.Empty(data.Notes);
            Assert.Empty(data.Comments);
            Assert.Empty(list.Notes);
            Assert.Equal(NoteEditState.Deleted, editor.State);
        }
    }
}
