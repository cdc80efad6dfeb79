/*
 * Tests note view models against a Session fixture whose Workspace and ModelParts are Moq mocks.
 * One test adds a snapshot through NoteVM and reads it back through a second NoteVM. One composes
 * NoteIndicators through MEF and raises the workspace's Changed event. One checks that a NoteItem
 * stops raising PropertyChanged after DetachEventHandlers.
 */
namespace Tekla.Reviewer.ViewModel.Tests
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;
    using Moq;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.Principal;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Issues;
    using Tekla.Reviewer.ViewModel.Measurements;
    using Tekla.Reviewer.ViewModel.ModelView;
    using Tekla.Reviewer.ViewModel.Notes;
    using Tekla.Reviewer.ViewModel.ProjectWorkspace;
    using Xunit;

    /// <summary>
    /// A note's snapshots and its markers in the 3D view.
    /// </summary>
    public sealed class NotesTests
    {
        /// <summary>
        /// A new Session for every test, since xUnit creates a new instance per test.
        /// </summary>
        private readonly Session session = new Session();

        [Fact]
        public void SnapshotAddedToANoteIsKeptInTheProject()
        {
            session.Management.Create("Noted");
            var note = new Note { Text = "Check the duct", Owner = Session.UserId };
            session.Data.Notes.Add(note);
            // Gets the session's data and workspace, while every other collaborator is a mock; the
            // measurement and redline mocks enumerate as empty.
            var snapshots = new SnapshotManager
            {
                ProjectData = session.Data,
                Workspace = session.Workspace.Object,
                Tools = Mock.Of<ITools>(),
                Measurements = Mock.Of<IMeasurements>(m => m.GetEnumerator() == Enumerable.Empty<Measurement>().GetEnumerator()),
                RedlineMarkups = Mock.Of<IRedlineMarkups>(r => r.GetEnumerator() == Enumerable.Empty<Redline>().GetEnumerator()),
                IssueIndicators = Mock.Of<IIssueIndicators>(),
                NoteIndicators = Mock.Of<INoteIndicators>(),
                DocumentIndicators = Mock.Of<IDocumentIndicators>(),
                ModelViewPresentation = new ModelViewPresentation { Workspace = session.Workspace.Object }
            };
            // The identity matches the note's owner, Session.UserId.
            var identity = Mock.Of<ITeklaIdentity>(i => i.Identifier == Session.UserId);

            new NoteVM(note, snapshots, identity, session.Workspace.Object, session.Data, null).AddSnapshotCommand.Execute(null);

            var snapshot = session.Data.GetSnapshots(note).Single();
            // A second NoteVM on the same note must list the stored snapshot, so the snapshot
            // lives in the project data and not only in the first view model.
            Assert.Same(snapshot, new NoteVM(note, snapshots, identity, session.Workspace.Object, session.Data, null).Snapshots.Single().Snapshot);
        }

        [Fact]
        public void PickingANoteMarkerIsPassedOnAsAChangeOfTheNoteMarkers()
        {
            // NoteIndicators is looked up by its full name in the NoteList assembly; passing true
            // makes GetType throw if no such type exists.
            var catalog = new TypeCatalog(typeof(NoteList).Assembly.GetType("Tekla.Reviewer.ViewModel.Notes.NoteIndicators", true), typeof(Models.ModelRelocation));
            var container = new CompositionContainer(catalog);
            // These exported values fill the imports of the parts in the catalog.
            container.ComposeExportedValue(session.Data);
            container.ComposeExportedValue(session.Workspace.Object);
            container.ComposeExportedValue(session.ModelParts.Object);
            container.ComposeExportedValue(Mock.Of<ITeklaPrincipal>());
            var indicators = container.GetExportedValue<INoteIndicators>();
            var changes = new List<EventArgs>();
            indicators.Changed += (s, e) => changes.Add(e);
            var picked = new VisualStateChangedEventArgs<IMarkup>(selected: new[] { Mock.Of<IMarkup>() });

            // Raising Changed on the workspace mock with a markup selection must reach the
            // indicators' own Changed event as the very same args object.
            session.Workspace.Raise(w => w.Changed += null, picked);

            Assert.Same(picked, changes.Single());
        }

        [Fact]
        public void ADetachedNoteItemNoLongerFollowsReadMarks()
        {
            session.Management.Create("Read");
            var note = new Note { Text = "Check the duct", Owner = Session.UserId };
            session.Data.Notes.Add(note);
            var item = new NoteItem(note, Mock.Of<IItemsListViewModel>(), session.Data, Mock.Of<ITeklaPrincipal>());
            var changes = new List<string>();
            item.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            // Once detached, the item must raise no PropertyChanged when the note is marked read.
            item.DetachEventHandlers();
            session.Data.UserProperties.SetRead(note);

            Assert.Empty(changes);
        }
    }
}
