/*
 * Loads a small IFC model through a ReferenceFileManager and wraps it in a mocked 3D workspace
 * whose object collection reads and writes two hash sets, one for hidden objects and one for
 * selected objects. EntityCommands change those sets only through the mock's Hide, Unhide,
 * ReplaceHidden and ReplaceSelected calls. Each such call goes through Change, which raises the
 * workspace's Changed event so that EntityList, its groups and the parts pick up the new state.
 * The constructor builds this setup again for each test, and Dispose releases the loaded files.
 */
namespace Tekla.Reviewer.ViewModel.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Moq;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.ModelSharingFoundation.GeometricModel;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Entities;
    using Tekla.Reviewer.ViewModel.ModelView;
    using Xunit;

    /// <summary>
    /// The object list and the object commands over a small model loaded through the model
    /// data layer, in a 3D view stand-in that keeps the hidden and selected objects.
    /// </summary>
    public sealed class ObjectsTests : IDisposable
    {
        /// <summary>
        /// Owns the reference file loaded in the constructor; Dispose releases it after each test.
        /// </summary>
        private readonly ReferenceFileManager manager = new ReferenceFileManager();
        /// <summary>
        /// Hidden and selected state of the mocked workspace; hash sets, so hiding an already
        /// hidden object changes nothing.
        /// </summary>
        private readonly HashSet<ReferenceObject> hidden = new HashSet<ReferenceObject>();
        private readonly HashSet<ReferenceObject> selected = new HashSet<ReferenceObject>();
        /// <summary>
        /// DefaultValue.Mock makes members that are not set up return mocks instead of null.
        /// </summary>
        private readonly Mock<IWorkspace> workspace = new Mock<IWorkspace> { DefaultValue = DefaultValue.Mock };
        private readonly Mock<IModelParts> modelParts = new Mock<IModelParts>();
        /// <summary>
        /// Fixed list of the model's parts, so Part and the assertions compare the same instances
        /// the list and commands see.
        /// </summary>
        private readonly List<ModelPart> parts;
        private readonly EntityList list;
        private readonly EntityCommands commands;

        public ObjectsTests()
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "objects.ifc");
            var model = new Model(new ModelFile(path));
            // The registry plug-ins are registered before the file is loaded on the next line.
            manager.AddPlugInsFromRegistry();
            ((IReferenceFileInfo)model).Loaded(manager.LoadReferenceFile(path), CancellationToken.None);
            parts = model.Parts.ToList();
            modelParts.Setup(p => p.Parts).Returns(parts);

            var all = model.ReferenceObjects;
            var objects = new Mock<IWorkspaceObjects>();
            // A lambda, so each enumeration gets a fresh enumerator; one shared enumerator would
            // be used up after the first pass.
            objects.As<IEnumerable<ReferenceObject>>().Setup(o => o.GetEnumerator()).Returns(() => all.GetEnumerator());
            // These lambdas run on every read, so Hidden, Visible and Selected always reflect the
            // current sets; Visible is all objects minus the hidden ones.
            objects.Setup(o => o.Hidden).Returns(() => hidden.ToList());
            objects.Setup(o => o.Visible).Returns(() => all.Except(hidden).ToList());
            objects.Setup(o => o.Selected).Returns(() => selected.ToList());
            objects.Setup(o => o.Highlighted).Returns(new ReferenceObject[0]);
            objects.Setup(o => o.Hide(It.IsAny<IEnumerable<ReferenceObject>>())).Callback<IEnumerable<ReferenceObject>>(x => Change(hidden, x, null));
            objects.Setup(o => o.Unhide(It.IsAny<IEnumerable<ReferenceObject>>())).Callback<IEnumerable<ReferenceObject>>(x => Change(hidden, null, x));
            // The replace calls pass the whole current set as removed, so the set ends up equal to
            // x: hidden {A, B} then ReplaceHidden([C]) gives {C}.
            objects.Setup(o => o.ReplaceHidden(It.IsAny<IEnumerable<ReferenceObject>>())).Callback<IEnumerable<ReferenceObject>>(x => Change(hidden, x, hidden.ToList()));
            objects.Setup(o => o.ReplaceSelected(It.IsAny<IEnumerable<ReferenceObject>>())).Callback<IEnumerable<ReferenceObject>>(x => Change(selected, x, selected.ToList()));
            workspace.Setup(w => w.Objects).Returns(objects.Object);

            list = new EntityList { ModelParts = modelParts.Object, Workspace = workspace.Object };
            // The list is prepared, shown and refreshed here, so Items is filled before any test
            // reads it.
            list.OnImportsSatisfied();
            list.IsViewVisible = true;
            list.Refresh(true);
            commands = new EntityCommands { ModelParts = modelParts.Object, Workspace = workspace.Object };
        }

        public void Dispose()
        {
            manager.Dispose();
        }

        /// <summary>
        /// Applies an add and a remove to one of the two sets, then raises Changed with the added
        /// objects as the hidden argument, whichever set changed.
        /// </summary>
        private void Change(HashSet<ReferenceObject> state, IEnumerable<ReferenceObject> added, IEnumerable<ReferenceObject> removed)
        {
            // Copied before the set changes, so a lazy sequence built over the same set is read
            // only once, and a null added counts as nothing.
            var add = (added ?? new ReferenceObject[0]).ToList();
            if (removed != null)
                state.ExceptWith(removed);
            state.UnionWith(add);
            workspace.Raise(w => w.Changed += null, new VisualStateChangedEventArgs<ReferenceObject>(hidden: add));
        }

        private ModelPart Part(string type)
        {
            // Single throws if no part, or more than one part, has this type.
            return parts.Single(p => p.Type == type);
        }

        [Fact]
        public void ObjectsHiddenShownAndSelectedThroughTheCommandsShowInTheObjectList()
        {
            var walls = parts.Where(p => p.Type.StartsWith("Wall")).ToList();
            var column = Part("Column");
            // Grouping by "Model" gives one group that holds every part.
            list.GroupBy = "Model";
            var model = list.Items.OfType<EntityGroup>().Single();
            Assert.Equal(parts.Count, model.Count);

            commands.Hide(walls);
            Assert.Equal(2, walls.Count);
            Assert.All(walls, p => Assert.False(p.IsVisible));
            Assert.All(parts.Except(walls), p => Assert.True(p.IsVisible));
            // The group's visibility is null because its parts are mixed: two walls are hidden and
            // the rest are visible.
            Assert.Null(model.IsVisible);

            // Show takes reference objects, while Hide took the parts themselves.
            commands.Show(walls.Select(p => p.ReferenceObject));
            Assert.True(model.IsVisible);

            commands.SelectItems(column);
            Assert.Equal(new[] { column }, parts.Where(p => p.IsSelected));
            // Selecting one part of the group does not make the group selected; selecting the
            // group itself does.
            Assert.False(model.IsSelected);
            commands.SelectItems(model);
            Assert.True(model.IsSelected);

            commands.ShowOnly(column);
            Assert.Equal(new[] { column }, parts.Where(p => p.IsVisible));

            // With an empty list, HideOther hides every object.
            commands.HideOther(new object[0]);
            Assert.Empty(parts.Where(p => p.IsVisible));
        }

        [Fact]
        public void ObjectListGroupsByTheChosenPropertyAndListsTheOpenGroupsParts()
        {
            var slab = Part("Slab");
            // By default the parts are grouped by type and the groups start collapsed, so the slab
            // is listed only inside its group.
            var slabGroup = list.Items.OfType<EntityGroup>().Single(g => g.Parts.Contains(slab));
            Assert.Equal("Slab", slabGroup.Name);
            Assert.DoesNotContain(slab, list.Items);

            list.ToggleGroupExpandedState(slabGroup);
            var rows = list.Items.ToList();
            // Expanding the group puts its parts on the rows right after it.
            Assert.Equal(rows.IndexOf(slabGroup) + 1, rows.IndexOf(slab));

            commands.SelectItems(slab.ReferenceObject);
            list.GroupBy = EntityList.SelectedState;
            // Grouping by selected state gives two groups named false and true, in that order;
            // only the selected slab is in the last one.
            Assert.Equal(new object[] { false, true }, list.Items.OfType<EntityGroup>().Select(g => g.Name));
            Assert.Equal(new[] { slab }, list.Items.OfType<EntityGroup>().Last().Parts);
        }

        [Fact]
        public void TheSolidStyleDrawsSelectedObjectsAsSelectedAndHighlightedAsHighlighted()
        {
            // A real style rather than a mock, so the values the presentation writes can be read
            // back.
            var style = new PresentationStyle();
            workspace.Setup(w => w.PresentationStyle).Returns(style);

            new ModelViewPresentation { Workspace = workspace.Object }.IsSolid = true;

            Assert.Equal(ReferenceObjectState.SolidSelected, style.SelectedObjects);
            Assert.Equal(ReferenceObjectState.SolidHighlighted, style.HighlightedObjects);
        }
    }
}
