/*
 * Takes a snapshot of a loaded model's view with one object hidden and the view transparent at
 * 0.2, then changes the view: nothing hidden, solid style, transparency 1. It then loads the
 * snapshot back. The workspace's object collection is a mock whose GetState reads a hidden set and
 * whose ReplaceHidden records its argument. The presentation style is a mock whose CopyFrom writes
 * the normal object state back to a local variable. SnapshotManager stores the snapshot in the
 * project data by identifier. Loading fails with a NullReferenceException once it reaches the
 * camera, and the test then checks the hidden objects and transparency restored before that point.
 */
namespace Tekla.Reviewer.ViewModel.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Moq;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.ModelSharingFoundation.GeometricModel;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Issues;
    using Tekla.Reviewer.ViewModel.Measurements;
    using Tekla.Reviewer.ViewModel.ModelView;
    using Tekla.Reviewer.ViewModel.ProjectWorkspace;
    using Xunit;

    /// <summary>
    /// A note's snapshot taken of a model added the ordinary way (no fingerprint links), then
    /// loaded back after the view changed.
    /// </summary>
    public sealed class SavedViewsTests : IDisposable
    {
        private readonly ReferenceFileManager manager = new ReferenceFileManager();

        /// <summary>
        /// Matches GetState's out parameter, so Moq can return a callback that sets it.
        /// </summary>
        private delegate bool GetState(ReferenceObject item, out VisualState state);

        public void Dispose()
        {
            manager.Dispose();
        }

        [Fact]
        public void SnapshotIsKeptInTheProjectAndLoadsBackItsVisiblePartsAndStyle()
        {
            var session = new Session();
            session.Management.Create("Site");
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "objects.ifc");
            var model = new Model(new ModelFile(path));
            manager.AddPlugInsFromRegistry();
            ((IReferenceFileInfo)model).Loaded(manager.LoadReferenceFile(path), CancellationToken.None);
            // The snapshot reads its objects from the models the model parts report as loaded.
            session.ModelParts.Setup(p => p.LoadedModels).Returns(new[] { model });

            var all = model.ReferenceObjects.ToList();
            // Only the first object is hidden when the snapshot is taken.
            var hidden = new HashSet<ReferenceObject> { all[0] };
            IEnumerable<ReferenceObject> replacedHidden = null;
            var objects = new Mock<IWorkspaceObjects>();
            objects.As<IEnumerable<ReferenceObject>>().Setup(o => o.GetEnumerator()).Returns(() => all.GetEnumerator());
            var state = VisualState.Visible;
            // The state variable only satisfies the out syntax of the setup; the callback computes
            // the state for each object from the hidden set.
            objects.Setup(o => o.GetState(It.IsAny<ReferenceObject>(), out state)).Returns(new GetState((ReferenceObject o, out VisualState v) =>
            {
                // Objects in the hidden set report a state other than Visible.
                v = hidden.Contains(o) ? 0 : VisualState.Visible;
                return true;
            }));
            var none = Color.Empty;
            // No object has its own colour.
            objects.Setup(o => o.GetColor(It.IsAny<ReferenceObject>(), out none)).Returns(false);
            // Copied with ToList, so later changes to the passed sequence don't alter what the
            // test checks.
            objects.Setup(o => o.ReplaceHidden(It.IsAny<IEnumerable<ReferenceObject>>())).Callback<IEnumerable<ReferenceObject>>(x => replacedHidden = x.ToList());

            var style = new Mock<IPresentationStyle>();
            var normal = ReferenceObjectState.Solid;
            style.Setup(s => s.NormalObjects).Returns(() => normal);
            // Loading restores the style through CopyFrom, which writes the saved normal object
            // state into normal.
            style.Setup(s => s.CopyFrom(It.IsAny<IPresentationStyle>())).Callback<IPresentationStyle>(s => normal = s.NormalObjects);
            var workspace = new Mock<IWorkspace> { DefaultValue = DefaultValue.Mock };
            // A settable property starting at 1, so the transparency the presentation sets can be
            // read back.
            workspace.SetupProperty(w => w.TransparencyLevel, 1f);
            workspace.Setup(w => w.Objects).Returns(objects.Object);
            workspace.Setup(w => w.PresentationStyle).Returns(style.Object);
            var presentation = new ModelViewPresentation { Workspace = workspace.Object };
            var snapshots = new SnapshotManager
            {
                ProjectData = session.Data,
                Workspace = workspace.Object,
                ModelViewPresentation = presentation,
                Tools = Mock.Of<ITools>(),
                Measurements = Mock.Of<IMeasurements>(),
                RedlineMarkups = Mock.Of<IRedlineMarkups>(r => r.GetEnumerator() == Enumerable.Empty<Redline>().GetEnumerator()),
                DocumentIndicators = Mock.Of<IDocumentIndicators>(),
                NoteIndicators = Mock.Of<INoteIndicators>(),
                IssueIndicators = Mock.Of<IIssueIndicators>()
            };
            snapshots.OnImportsSatisfied();
            // The view reports itself as changed.
            workspace.Setup(w => w.HasChanged).Returns(true);
            presentation.Transparency = .2f;
            presentation.IsTransparent = true;

            // Create returns a holder; its Snapshot is the object stored in the project data.
            var snapshot = snapshots.Create().Snapshot;

            Assert.Same(snapshot, session.Data.Snapshots[snapshot.Identifier]);

            // Clears the hidden set, switches to the solid style and raises Changed, so the view
            // differs from the snapshot before it is loaded.
            hidden.Clear();
            presentation.IsSolid = true;
            presentation.Transparency = 1f;
            workspace.Raise(w => w.Changed += null, new VisualStateChangedEventArgs<ReferenceObject>(hidden: all));
            // The camera animates last, through the 3D view's manipulator, which needs WPF.
            workspace.Setup(w => w.Manipulator).Returns((IWorkspaceManipulator)null);
            // Loading stops at the camera step with a null manipulator; the assertions below check
            // the steps that ran before it.
            Assert.IsType<NullReferenceException>(Record.Exception(() => snapshots.Load(snapshot)));

            // The snapshot hides again exactly the one object that was hidden when it was taken.
            Assert.Equal(new[] { all[0] }, replacedHidden);
            Assert.True(presentation.IsTransparent);
        }
    }
}
