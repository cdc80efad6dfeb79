/*
 * Tests project storage through Session. A project is created, opened, filled, and saved and
 * closed. A new Session then loads the project folders from disk and reopens it to read the data
 * back. Other tests cover deletion, owner defaulting, cloning of files and rules, and errors from
 * unreadable or newer project folders. The Ifc constant is a header-only IFC file whose FILE_NAME
 * supplies the author and the authoring tool that the reopened model file reports.
 */
namespace Tekla.Reviewer.Primitives.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Xunit;

    public class ProjectTests
    {
        /// <summary>
        /// The author's name is written with its apostrophe doubled, as STEP strings escape it, and
        /// is expected back with a single apostrophe.
        /// </summary>
        private const string Ifc =
            "ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION(('ViewDefinition [CoordinationView]'),'2;1');\n" +
            "FILE_NAME('beam.ifc','2024-01-01T00:00:00',('Ann O''Neil'),('Office'),'Exporter 1.0','Modeller 21.0','');\n" +
            "FILE_SCHEMA(('IFC2X3'));\nENDSEC;\nDATA;\nENDSEC;\nEND-ISO-10303-21;\n";

        private readonly Session session = new Session();

        [Fact]
        public void ProjectWithModelFileAndNoteIsSavedClosedAndReadBack()
        {
            var project = new Project { Name = "Round trip" };
            // The exported INotes must be the same collection as data.Notes, which the Assert.Same
            // later checks.
            var notes = session.Container.GetExportedValue<INotes>();
            var changes = new List<NotifyCollectionChangedAction>();
            ((INotifyCollectionChanged)notes).CollectionChanged += (s, e) => changes.Add(e.Action);
            session.Projects.Create(project);
            session.Projects.Open(project, null, CancellationToken.None);
            // The model file is written into the project's files folder, so it is stored and found
            // again with the project.
            var path = Path.Combine(project.FilesDirectoryPath, "beam.ifc");
            File.WriteAllText(path, Ifc);
            var data = session.Data;
            data.ModelFiles.Add(new ModelFile(path) { Owner = Session.UserId });
            var note = new Note { Topic = "Beam too short", Owner = Session.UserId };
            var comment = new Comment { Text = "Extend it by 200", Owner = Session.UserId, ParentId = note.Identifier };
            data.Notes.Add(note);
            data.Comments.Add(comment);
            data.AddLink(LinkTypeNames.Comments, note.Identifier, comment.Identifier);
            // Closing clears the active project and empties the shared notes collection.
            session.Projects.SaveAndClose(project, null, CancellationToken.None);

            Assert.Null(data.ActiveProject);
            Assert.Same(notes, data.Notes);
            Assert.Empty(notes);
            Assert.Equal(new List<NotifyCollectionChangedAction> { NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Reset }, changes);
            Assert.Equal(Session.UserId, project.Owner);
            // Each note is stored as a file named by its short identifier, in a folder named after
            // the note library under the project folder.
            Assert.True(File.Exists(Path.Combine(project.DirectoryPath, Note.LibraryName, note.ShortIdentifier)));

            var next = new Session();
            // A new Session sees the project only after Load reads the project folders.
            next.Projects.Load(null, null, CancellationToken.None);
            var reopened = next.Projects[project.Identifier];
            Assert.Equal("Round trip", reopened.Name);
            next.Projects.Open(reopened, null, CancellationToken.None);
            Assert.Same(reopened, next.Data.ActiveProject);
            Assert.Equal("Beam too short", next.Data.Notes[note.Identifier].Topic);
            Assert.Equal(new[] { comment.Identifier }, next.Data.FindLinkTargets(LinkTypeNames.Comments, note.Identifier));
            Assert.Equal("Extend it by 200", next.Data.Comments[comment.Identifier].Text);
            Assert.Equal(note.Identifier, next.Data.Comments[comment.Identifier].ParentId);
            var modelFile = next.Data.ModelFiles.Single();
            Assert.True(File.Exists(modelFile.Location));
            // The author and application are read from the IFC header, not from anything set in
            // code.
            Assert.Equal("Ann O'Neil", modelFile.Author);
            Assert.Equal("Modeller 21.0", modelFile.AuthoredWith);
            // The current user's person entry is expected in the reopened data.
            Assert.Equal("Ann", next.Data.Persons[Session.UserId].DisplayName);
        }

        [Fact]
        public void DeletedProjectLeavesNoFolderAndIsNotListed()
        {
            var project = new Project { Name = "Deleted" };
            session.Projects.Create(project);
            session.Projects.Open(project, null, CancellationToken.None);
            session.Data.Notes.Add(new Note { Topic = "Gone" });

            session.Projects.Delete(project, null, CancellationToken.None);

            // Deleting an open project removes its folder, drops it from the list and clears the
            // active project. A later Load does not find it either.
            Assert.False(Directory.Exists(project.DirectoryPath));
            Assert.Null(session.Projects[project.Identifier]);
            Assert.Null(session.Data.ActiveProject);
            var next = new Session();
            next.Projects.Load(null, null, CancellationToken.None);
            Assert.Null(next.Projects[project.Identifier]);
        }

        [Fact]
        public void WhatIsAddedWithoutOwnerBelongsToTheCurrentUser()
        {
            var project = new Project { Name = "Owned" };
            session.Projects.Create(project);
            session.Projects.Open(project, null, CancellationToken.None);
            var document = new DocumentFile(Path.Combine(project.DirectoryPath, "spec.pdf"));
            var note = new Note { Topic = "Theirs", Owner = "user-2" };
            session.Data.DocumentFiles.Add(document);
            session.Data.Notes.Add(note);

            // The document file was added without an owner, so it is owned by the current user.
            // The note's explicit owner is kept.
            Assert.Equal("Ann", session.Data.GetOwner(document).DisplayName);
            Assert.Equal("user-2", note.Owner);
        }

        [Fact]
        public void RelativeFileAndEmptyRulesAreBuiltAndCloned()
        {
            // The path is relative. Name and Extension come from its last segment.
            var image = new ImageFile(Path.Combine("images", "a.png"));

            Assert.Equal("a.png", image.Name);
            Assert.Equal(".png", image.Extension);
            // Cloning leaves the image and the rule criteria null, not filled in.
            Assert.Null(((ImageFile)image.Clone()).Image);
            Assert.Null(((Constrain)new Constrain().Clone()).Criteria);
            Assert.Null(((Constraint)new Constraint().Clone()).Criteria);
        }

        [Fact]
        public void ProjectFolderThatCannotBeReadReportsItsLoadError()
        {
            var good = new Project { Name = "Readable" };
            session.Projects.Create(good);
            // A folder under the default project folder holds a file named after the folder with
            // text that is not a project. The test expects it to be reported as
            // InvalidOperationException, keyed by the folder path.
            var broken = Path.Combine(Project.DefaultFolder, Guid.NewGuid().ToString());
            Directory.CreateDirectory(broken);
            File.WriteAllText(Path.Combine(broken, Path.GetFileName(broken)), "not a project");
            // A project saved with a schema version one above the current one is reported as
            // NotCompatibleVersionException and is not listed.
            var later = new Project { Name = "From a later version", SchemaVersion = Primitive.CurrentSchemaVersion + 1 };
            session.Projects.Create(later);

            var errors = new Dictionary<string, Exception>();
            var next = new Session();
            next.Projects.Load(null, (source, folder, exception) => errors.Add(folder, exception), CancellationToken.None);

            Assert.NotNull(next.Projects[good.Identifier]);
            Assert.Null(next.Projects[later.Identifier]);
            Assert.IsType<InvalidOperationException>(errors[broken]);
            Assert.IsType<NotCompatibleVersionException>(errors[later.DirectoryPath]);
            // With no error callback, Load throws while the bad folders remain, so the folders are
            // deleted only after this check.
            Assert.ThrowsAny<Exception>(() => new Session().Projects.Load(null, null, CancellationToken.None));
            Directory.Delete(broken, true);
            Directory.Delete(later.DirectoryPath, true);
        }
    }
}
