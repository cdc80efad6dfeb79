using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using Moq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Principal;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Primitives.Logic;
using Tekla.Reviewer.ViewModel.Notes;
using Tekla.Reviewer.ViewModel.Projects;
using Xunit;

namespace Tekla.Reviewer.ViewModel.Online.Tests
{
    public class NotesTests
    {
        static NotesTests()
        {
            var home = Path.Combine(Path.GetTempPath(), "reviewer-notes-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", home);
        }

        [Fact]
        public void ANoteWithACommentIsKeptInTheProjectAndRemovedWithItsComment()
        {
            var identity = Mock.Of<ITeklaIdentity>(i => i.Identifier == "user-1" && i.DisplayName == "Ann");
            var principal = Mock.Of<ITeklaPrincipal>(p => p.Identity == identity);
            var container = new CompositionContainer(new AssemblyCatalog(typeof(Library<>).Assembly));
            container.ComposeExportedValue(principal);
            container.ComposeExportedValue(Mock.Of<IIssues>());
            container.ComposeExportedValue(Mock.Of<IModelParts>());
            var data = container.GetExportedValue<IProjectData>();
            new ProjectManagement { Projects = container.GetExportedValue<IProjects>(), ProjectData = data }.Create("Site");
            var workspace = new Mock<IWorkspace> { DefaultValue = DefaultValue.Mock };
            Mock.Get(workspace.Object.Objects).Setup(o => o.Selected).Returns(Enumerable.Empty<ReferenceObject>());
            var list = new NoteList { ProjectData = data, Principal = principal };
            list.OnImportsSatisfied();

            var note = new Note();
            var editor = new NoteVM(note, null, identity, workspace.Object, data, null);
            Assert.True(editor.IsNew);
            Assert.False(editor.EndEditCommand.CanExecute(null));
            editor.Text = "Beam clashes with the duct";
            editor.EndEditCommand.Execute(null);
            editor.NewComment.Text = "Moved the duct";
            editor.NewComment.SaveCommand.Execute(null);

            Assert.Same(note, data.Notes.Single());
            Assert.Equal("user-1", note.Owner);
            Assert.Equal(NoteEditState.NotModified, editor.State);
            var comment = data.GetChildComments(note).Single();
            Assert.Equal("Moved the duct", comment.Text);
            Assert.Equal(1, list.Notes.Single().CommentsCount);

            new NoteManagement { ProjectData = data }.Remove(note);

            Assert.Empty(data.Notes);
            Assert.Empty(data.Comments);
            Assert.Empty(list.Notes);
            Assert.Equal(NoteEditState.Deleted, editor.State);
        }
    }
}
