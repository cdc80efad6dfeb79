/*
 * Exercises the 3D workspace against a view and a reference file manager that every test gets
 * anew. The constructor registers plug-ins and loads the two-beam IFC model from the Data folder
 * beside the test binaries. Dispose clears the workspace's objects and clip planes before
 * disposing the view and then the manager. Tests add the model to workspace.Objects and check what
 * the view then reports: object states, clipping planes, reference objects and the world bounding
 * box. Undo and redo are driven by capturing and re-applying WorkspaceSnapshot instances. The
 * remaining tests check grid naming and bounds, camera zoom distance and a few geometry helpers on
 * their own.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Xunit;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Tests
{
    /// <summary>
    /// xUnit constructs a new instance for every test, so each test works on its own view,
    /// workspace and loaded model, and Dispose runs after each one.
    /// </summary>
    public class WorkspaceTests : IDisposable
    {
        private readonly ReferenceFileManager manager = new ReferenceFileManager();
        private readonly View view = new View();
        /// <summary>
        /// Built on view in the constructor; what is added to or changed in this workspace is what
        /// the assertions read back from view.
        /// </summary>
        private readonly TestWorkspace workspace;
        /// <summary>
        /// The two-beam model loaded by the constructor; tests add it to the workspace themselves,
        /// and the grid tests only borrow its first object as the owner of their entries.
        /// </summary>
        private readonly ReferenceFile model;

        /// <summary>
        /// Minimal entry for ReferenceFileLoader: it points at a file in the Data folder and keeps
        /// the ReferenceFile passed to Loaded, which the test's event handlers then add to or
        /// remove from the workspace; every other callback does nothing.
        /// </summary>
        private sealed class Item : IReferenceFileInfo
        {
            public Item(string name) { Location = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name); }
            public string Location { get; private set; }
            public ReferenceFile ReferenceFile { get; private set; }
            public void Added() { }
            public void Waiting() { }
            public void Loading(string statusText, double progressPercentage) { }
            public void Loaded(ReferenceFile referenceFile, CancellationToken cancellationToken) { ReferenceFile = referenceFile; }
            public void Failed(string errorText) { }
            public void Removed() { }
        }

        public WorkspaceTests()
        {
            workspace = new TestWorkspace(view);
            manager.AddPlugInsFromRegistry();
            model = manager.LoadReferenceFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "two-beams.ifc"));
        }

        /// <summary>
        /// Empties the workspace while the view it draws into is still alive, then disposes the
        /// view and finally the manager that loaded the model.
        /// </summary>
        public void Dispose()
        {
            workspace.Objects.Clear();
            workspace.ClipPlanes.Clear();
            view.Dispose();
            manager.Dispose();
        }

        [Fact]
        public void SelectionHidingAndClipPlanesAreUndoneAndRedone()
        {
            // The identity transform keeps the model at its own coordinates, so the world box
            // checked below is the model's own extent.
            workspace.Objects.Add(model, Matrix4.Identity.AsAffineTransform3());
            // Picks the objects whose IFC type is Beam; the file must hold exactly two of them.
            var beams = model.ReferenceObjectCollection.Where(o => ReferenceObjectTypeIfc.Beam.Equals(o.ReferenceObjectClass.TypeInFormat)).ToArray();
            Assert.Equal(2, beams.Length);
            // Right after Add, every object of the model counts as visible.
            Assert.Equal(model.ReferenceObjectCollection.Count(), workspace.Objects.Visible.Count());
            // The model went through the renderer stand-in, whose world box now holds both beams.
            Assert.Equal(2300, view.CalculateWorldBoundingBox().MaxZ, 6);

            // Captures the untouched state, with no selection, nothing hidden and no clip planes,
            // as the undo point.
            var saved = new WorkspaceSnapshot(workspace);
            workspace.Objects.Select(beams[0]);
            workspace.Objects.Hide(new[] { beams[1] });
            // A horizontal plane through height 1000 with its normal along +Z.
            workspace.ClipPlanes.Add(new Vector3(0, 0, 1000), UnitVector3.UnitZ);
            Assert.Equal(ReferenceObjectState.Selected, view.GetReferenceObjectState(beams[0]));
            Assert.Equal(ReferenceObjectState.Hidden, view.GetReferenceObjectState(beams[1]));
            Assert.Single(view.DynamicClippingPlanes);

            // Undo: the saved step comes back, after the current one is kept for redo.
            var changed = new WorkspaceSnapshot(workspace);
            // Applying the earlier snapshot must reset the view as well as the workspace lists:
            // both beams return to Default and the plane disappears.
            saved.Apply(workspace);
            Assert.Empty(workspace.Objects.Selected);
            Assert.Empty(workspace.Objects.Hidden);
            Assert.All(beams, beam => Assert.Equal(ReferenceObjectState.Default, view.GetReferenceObjectState(beam)));
            Assert.Empty(view.DynamicClippingPlanes);

            // Redo.
            changed.Apply(workspace);
            // Redo restores, from the later snapshot, the selection of the first beam, the hiding
            // of the second and the single plane at Z 1000.
            Assert.Equal(new[] { beams[0] }, workspace.Objects.Selected.ToArray());
            Assert.Equal(ReferenceObjectState.Hidden, view.GetReferenceObjectState(beams[1]));
            Assert.Equal(1000, view.DynamicClippingPlanes.Single().Position.Z, 6);

            // Two models of different object counts, loaded in either order as the model parts load them:
            // each object keeps its own id in the view while the other model is unloaded, loaded again or moved.
            workspace.Objects.Remove(model);
            // Runs the same scenario with the two files in both orders, so the larger model is
            // loaded first once and the smaller first once.
            foreach (var names in new[] { new[] { "two-beams.ifc", "one-beam.ifc" }, new[] { "one-beam.ifc", "two-beams.ifc" } })
                using (var loader = new ReferenceFileLoader<Item>())
                {
                    // The loader's events are wired to the workspace, so adding, clearing and
                    // removing loader entries adds and removes their models in the view.
                    loader.Loaded += (s, e) => workspace.Objects.Add(e.ReferenceFileInfo.ReferenceFile, Matrix4.Identity.AsAffineTransform3());
                    loader.Removing += (s, e) => workspace.Objects.Remove(e.ReferenceFileInfo.ReferenceFile);
                    var items = names.Select(name => new Item(name)).ToArray();
                    // Adds the entries, then calls Load until it returns false, after which every
                    // queued file is expected to have been loaded.
                    Action<Item[]> load = added => { foreach (var item in added) loader.Add(item); while (loader.Load()) { } };
                    // Compares the view's objects with the union of the given models' objects,
                    // sorting both sides by hash code so that order plays no part in the
                    // comparison.
                    Action<Item[]> inView = shown => Assert.Equal(shown.SelectMany(i => i.ReferenceFile.ReferenceObjectCollection).OrderBy(o => o.GetHashCode()), view.ReferenceObjects.OrderBy(o => o.GetHashCode()));
                    load(items);
                    // The scenario depends on the two files holding different numbers of objects.
                    Assert.NotEqual(items[0].ReferenceFile.ReferenceObjectCollection.Count(), items[1].ReferenceFile.ReferenceObjectCollection.Count());
                    inView(items);

                    // Unload all, then load all.
                    loader.Clear();
                    // After Clear, the Removing handler must have emptied both the view and the
                    // workspace.
                    Assert.Empty(view.ReferenceObjects);
                    Assert.Equal(0, workspace.Objects.Count);
                    load(items);
                    inView(items);

                    // The second model added again in place of itself, as a model loaded anew: the first keeps
                    // all its objects and can be moved (up by 10000, above the other).
                    var again = new Item(names[1]);
                    // The fresh entry for the second file is loaded while the old one is still
                    // present, and only then is the old entry removed, so for a moment the same
                    // file is in the workspace twice.
                    load(new[] { again });
                    loader.Remove(items[1]);
                    inView(new[] { items[0], again });
                    workspace.Objects.Update(items[0].ReferenceFile, new AffineTransform3(UnitVector3.UnitX, UnitVector3.UnitY, UnitVector3.UnitZ, new Vector3(0, 0, 10000), 1));
                    // Raised by 10000 along Z, the first model lies above the other, so the world
                    // top is its own MaxZ plus 10000.
                    Assert.Equal(items[0].ReferenceFile.BoundingBox.MaxZ + 10000, view.CalculateWorldBoundingBox().MaxZ, 6);
                }
        }

        /// <summary>
        /// Selects objects 0 and 1, then replaces the selection with 1 and 2: the report must list
        /// object 2 as newly selected and object 0 as unselected, and leave out object 1, which is
        /// selected both before and after.
        /// </summary>
        [Fact]
        public void ReplaceSelectedSelectsExactlyTheGivenObjectsAndReportsOnlyChanges()
        {
            workspace.Objects.Add(model, Matrix4.Identity.AsAffineTransform3());
            var objects = model.ReferenceObjectCollection.ToArray();
            workspace.Objects.Select(new[] { objects[0], objects[1] });
            VisualStateChangedEventArgs<ReferenceObject> reported = null;
            ((WorkspaceObjects)workspace.Objects).Changed += (s, e) => reported = e as VisualStateChangedEventArgs<ReferenceObject> ?? reported;

            workspace.Objects.ReplaceSelected(new[] { objects[1], objects[2] });

            // Selected has no fixed order here, so it is sorted by position in the model's object
            // array before the comparison.
            Assert.Equal(new[] { objects[1], objects[2] }, workspace.Objects.Selected.OrderBy(o => Array.IndexOf(objects, o)).ToArray());
            Assert.Equal(new[] { objects[2] }, reported.Selected.ToArray());
            Assert.Equal(new[] { objects[0] }, reported.Unselected.ToArray());
            Assert.Empty(reported.Hidden);
            // Being unselected puts object 0 back to the Default state in the view.
            Assert.Equal(ReferenceObjectState.Default, view.GetReferenceObjectState(objects[0]));
        }

        [Fact]
        public void ZoomToBacksAPerspectiveCameraOffByTheViewAngleInDegrees()
        {
            // ViewAngle 90 must be read as degrees: taken as radians, tan(45) is about 1.62 rather
            // than 1 and the distance would not be 12.5.
            var camera = new Camera { ViewAngle = 90, Direction = UnitVector3.UnitX };
            // The box is 10 by 4 by 2, centred at (5, 2, 1); with the camera looking along +X, it
            // steps back from centre X 5 to X -7.5.
            var box = new AxisAlignedBox3(new Vector3(0, 0, 0), new Vector3(10, 4, 2));

            var zoomed = workspace.GetCameraZoomTo(box, camera);

            // The largest (half) extent 5 over tan(45 degrees) = 1, times 2.5, back from the centre.
            Assert.Equal(5 - 12.5, zoomed.Location.X, 6);
        }

        /// <summary>
        /// One U axis along Y up to 5000 and one V axis along X up to 6000: with no GridPlane in
        /// the view, the grid's BoundingBox still spans both axes.
        /// </summary>
        [Fact]
        public void AHiddenGridStillHasTheBoundingBoxOfItsAxes()
        {
            var owner = model.ReferenceObjectCollection.First();
            var axes = new[]
            {
                new Ifc2X3GridAxis("1", Ifc2X3GridAxisType.U, new Segment3(new Vector3(0, 0, 0), new Vector3(0, 5000, 0))),
                new Ifc2X3GridAxis("A", Ifc2X3GridAxisType.V, new Segment3(new Vector3(0, 0, 0), new Vector3(6000, 0, 0)))
            };
            // All entries are owned by the model's first object, and the grid is identified by
            // that object's guid.
            var grid = new WorkspaceGrid(view, model, axes.Select(a => new ReferenceObjectAttributeEntry(owner, ReferenceObjectAttributeEntryType.Ifc2X3GridAxis, a)),
                                         owner.ReferenceObjectGuid, new WorkspacePresentationStyle(), "grid.ifc", Enumerable.Empty<string>());

            // Hidden, it has no plane in the view; zooming to it from the grid list reads the box.
            Assert.Null(grid.GridPlane);
            Assert.Equal(6000, grid.BoundingBox.MaxX, 6);
            Assert.Equal(5000, grid.BoundingBox.MaxY, 6);
        }

        /// <summary>
        /// The tag pairs the first V name with the lowest U number and the last V name with the
        /// highest: A with 9 and B with 10, giving A9-B10. Compared as text, "10" sorts before "9"
        /// and would give A10-B9.
        /// </summary>
        [Fact]
        public void AGridIsTaggedByItsNumberValuesAndKeepsItsProductName()
        {
            var owner = model.ReferenceObjectCollection.First();
            var axes = new[]
            {
                new Ifc2X3GridAxis("9", Ifc2X3GridAxisType.U, new Segment3(new Vector3(0, 0, 0), new Vector3(0, 5000, 0))),
                new Ifc2X3GridAxis("10", Ifc2X3GridAxisType.U, new Segment3(new Vector3(6000, 0, 0), new Vector3(6000, 5000, 0))),
                new Ifc2X3GridAxis("A", Ifc2X3GridAxisType.V, new Segment3(new Vector3(0, 0, 0), new Vector3(6000, 0, 0))),
                new Ifc2X3GridAxis("B", Ifc2X3GridAxisType.V, new Segment3(new Vector3(0, 5000, 0), new Vector3(6000, 5000, 0)))
            };
            // The product entry comes before the axis entries of the same grid.
            var entries = new[] { new ReferenceObjectAttributeEntry(owner, ReferenceObjectAttributeEntryType.Ifc2X3Product, new Ifc2X3Product(null, "Grid 1", null, null)) }
                .Concat(axes.Select(a => new ReferenceObjectAttributeEntry(owner, ReferenceObjectAttributeEntryType.Ifc2X3GridAxis, a)));
            // The Ifc2X3Product entry is what supplies ProductName.
            var grid = new WorkspaceGrid(view, model, entries, owner.ReferenceObjectGuid, new WorkspacePresentationStyle(), "grid.ifc", Enumerable.Empty<string>());

            Assert.Equal("A9-B10", grid.Tags);
            Assert.Equal("Grid 1", grid.ProductName);
        }

        /// <summary>
        /// Both axes lie at Z -3000, so the elevation name must read "XY -3000" with a single minus
        /// sign.
        /// </summary>
        [Fact]
        public void AGridBelowZeroIsNamedWithOneMinusSign()
        {
            var owner = model.ReferenceObjectCollection.First();
            var axes = new[]
            {
                new Ifc2X3GridAxis("1", Ifc2X3GridAxisType.U, new Segment3(new Vector3(0, 0, -3000), new Vector3(0, 5000, -3000))),
                new Ifc2X3GridAxis("A", Ifc2X3GridAxisType.V, new Segment3(new Vector3(0, 0, -3000), new Vector3(6000, 0, -3000)))
            };
            var grid = new WorkspaceGrid(view, model, axes.Select(a => new ReferenceObjectAttributeEntry(owner, ReferenceObjectAttributeEntryType.Ifc2X3GridAxis, a)),
                                         owner.ReferenceObjectGuid, new WorkspacePresentationStyle(), "grid.ifc", Enumerable.Empty<string>());

            Assert.Equal("XY -3000", grid.ElevationName);
        }

        [Fact]
        public void ARotatedBoxIsEnclosedAndAScaledTransformKeepsAnAffineMatrix()
        {
            // r is the square root of 0.5, the X and Y component of a unit vector at 45 degrees.
            var r = Math.Sqrt(0.5);
            // Maps X onto (1,1,0) and Y onto (-1,1,0), both normalized to length 1, keeps Z and
            // scales by 2.
            var transform = new AffineTransform3(new UnitVector3(1, 1, 0), new UnitVector3(-1, 1, 0), UnitVector3.UnitZ, new Vector3(0, 0, 0), 2);

            // The unit cube turned 45 degrees about Z and doubled.
            var box = new AxisAlignedBox3(new Vector3(0, 0, 0), new Vector3(1, 1, 1)).Transform(transform);
            // Corner (1,0,0) goes to 2*(r,r,0) and corner (0,1,0) to 2*(-r,r,0), so X spans -2r to
            // 2r; corner (1,1,0) goes to 2*(0,2r,0) = (0,4r,0), the top in Y.
            Assert.Equal(-2 * r, box.MinX, 6);
            Assert.Equal(2 * r, box.MaxX, 6);
            Assert.Equal(4 * r, box.MaxY, 6);
            // The bottom-right entry stays 1 despite scale 2, so the scale sits in the 3 by 3 part
            // and not in the homogeneous term.
            Assert.Equal(1, transform.AsMatrix4()[3, 3], 6);
        }

        [Fact]
        public void TheNearestPointOfALineToARayStaysBeforeTheRayOrigin()
        {
            var line = new Line3(new Vector3(0, 0, 0), UnitVector3.UnitX);

            // A ray straight down from (5,5,10) passes over X 5 on the line, which runs along X
            // through the origin.
            Assert.Equal(5, line.ClosestPointTo(new Ray3(new Vector3(5, 5, 10), -UnitVector3.UnitZ)).X, 6);
            // Pointing away from the line, the ray's nearest point is its origin.
            Assert.Equal(7, line.ClosestPointTo(new Ray3(new Vector3(7, 0, 10), new UnitVector3(1, 0, 1))).X, 6);
        }
    }
}
