/*
 * Loads IFC files through a real ReferenceFileLoader and checks what the model list shows: error
 * rows with their reasons, and grid sets that follow visibility toggles and reloads. The
 * constructor forwards each loader event to the matching event on the mocked model parts, and
 * forwards Clear on the parts to the loader. Load registers a model with the parts mock and runs
 * the loader until it reports no more work. Dispose releases the loader after each test.
 */
namespace Tekla.Reviewer.ViewModel.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using Moq;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Projects;
    using Tekla.Reviewer.ViewModel.Settings;
    using Xunit;
    using View = Tekla.ModelSharingFoundation.GeometricModel.View;

    /// <summary>
    /// The model list's rows and grid sets as models load through the reference file loader,
    /// wired to the list the way the model parts and the project-switch part wire them.
    /// </summary>
    public sealed class ModelListTests : IDisposable
    {
        /// <summary>
        /// xUnit builds the class once per test, so each test gets its own session, loader and
        /// group.
        /// </summary>
        private readonly Session session = new Session();
        private readonly ReferenceFileLoader<Model> loader = new ReferenceFileLoader<Model>();
        private readonly ModelGroup group = new ModelGroup { Name = "Models" };

        public ModelListTests()
        {
            session.Management.Create("Models");
            session.Data.ModelGroups.Add(group);
            session.Data.SetRootModelGroups(new[] { group }.ToList());
            // The unit settings read the application's resources when built, which need WPF; the list only hands them on.
            session.Models.Settings = (QuantityUnitSettings)FormatterServices.GetUninitializedObject(typeof(QuantityUnitSettings));
            // Each loader event is raised again on the parts mock with the same model; this is how
            // the list learns of loads, failures and removals.
            loader.Loaded += (s, e) => session.ModelParts.Raise(p => p.Loaded += null, new EventArgs<Model>(e.ReferenceFileInfo));
            loader.Failed += (s, e) => session.ModelParts.Raise(p => p.Failed += null, new EventArgs<Model>(e.ReferenceFileInfo));
            loader.Removing += (s, e) => session.ModelParts.Raise(p => p.Removing += null, new EventArgs<Model>(e.ReferenceFileInfo));
            loader.Removed += (s, e) => session.ModelParts.Raise(p => p.Removed += null, new EventArgs<Model>(e.ReferenceFileInfo));
            // Clearing the parts mock also clears the loader.
            session.ModelParts.Setup(p => p.Clear()).Callback(loader.Clear);
        }

        public void Dispose()
        {
            loader.Dispose();
        }

        private Model Load(ModelFile modelFile)
        {
            var model = new Model(modelFile);
            // GetModel is set up per file, so the list can map a file back to its loaded model.
            session.ModelParts.Setup(p => p.GetModel(modelFile)).Returns(model);
            loader.Add(model);
            // Called until it returns false, so every queued load has finished before the method
            // returns.
            while (loader.Load())
            {
            }

            return model;
        }

        [Fact]
        public void ATruncatedAndAMissingModelFileShowFailedWithTheReasonOnTheirRows()
        {
            session.Models.OnImportsSatisfied();
            var truncated = session.Models.Add(Session.WriteFile("truncated.ifc", "ISO-10303-21;\nHEADER;\nFILE_SCHEMA(('IFC2X3'));\nENDSEC;\nDATA;\n#1=IFCPROJECT('0PROJ0"), null);
            // Written and then deleted, so its row points at a file that no longer exists.
            var missing = session.Models.Add(Session.WriteFile("missing.ifc", ""), null);
            File.Delete(missing.Location);
            // A complete file from the Data folder beside the tests; its row is the one expected
            // to have no error.
            var loaded = session.Models.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "objects.ifc"), null);

            Load(truncated);
            Load(missing);
            Load(loaded);

            var rows = session.Models.GetItems(group).ToList();
            // Rows come in the order the files were added: truncated, missing, loaded.
            Assert.Equal(new[] { true, true, false }, rows.Select(row => row.HasError));
            Assert.Equal(new[] { "line 6: unexpected end of file", "File not found", null }, rows.Select(row => row.Status));

            // Unloaded, no row has failed; loaded again, the truncated file fails again with its reason.
            session.Models.UnloadAll();
            Assert.All(rows, row => Assert.False(row.HasError));
            Load(truncated);
            Assert.True(rows[0].HasError);
            Assert.Equal("line 6: unexpected end of file", rows[0].Status);
        }

        [Fact]
        public void AGridOfALoadedModelIsOneShownGridSetThatTheListHidesAndShows()
        {
            // Real workspace grids and objects are built by reflection, so the list drives actual
            // grid planes and visibility.
            var grids = CreateGrids();
            var objects = (IWorkspaceObjects)Create("WorkspaceObjects");
            session.Workspace.Setup(w => w.Grids).Returns(grids);
            session.Workspace.Setup(w => w.Objects).Returns(objects);
            session.CreateSwitchProject();
            session.Models.OnImportsSatisfied();
            var modelFile = session.Models.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "grid.ifc"), null);

            Load(modelFile);

            // A model with one grid yields one grid set holding that single grid.
            var gridset = Assert.Single(session.Models.Gridsets);
            Assert.Equal("Grid A1-B3", gridset.Name);
            Assert.Equal("XY +3000", Assert.Single(gridset.Grids).Name);
            var grid = grids.Single();
            Assert.True(gridset.IsVisible);
            // A shown grid set has a grid plane; hiding it clears the plane.
            Assert.NotNull(grid.GridPlane);

            session.Models.ToggleVisible(gridset);
            Assert.False(gridset.IsVisible);
            Assert.Null(grid.GridPlane);
            session.Models.ToggleVisible(gridset);
            Assert.True(grid.IsVisible);

            // Hiding the row hides all the model shows: the grid's own object is not among the objects.
            var row = Assert.Single(session.Models.GetItems(group));
            row.IsVisible = false;
            Assert.Empty(objects.Visible);

            // Loaded again, the grids follow the row.
            session.Models.UnloadAll();
            // Unloading removes the grid from the workspace. After reloading, the grid is visible
            // again because the row still shows its grids.
            Assert.Empty(grids);
            Load(modelFile);
            Assert.True(row.IsGridsVisible);
            Assert.True(grids.Single().IsVisible);
        }

        /// <summary>
        /// Builds a workspace graphics type by name, passing a fresh View and a presentation style.
        /// Non-public constructors are allowed for both the style and the type.
        /// </summary>
        private static object Create(string name)
        {
            var assembly = typeof(IWorkspace).Assembly;
            var style = Activator.CreateInstance(assembly.GetType("Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.WorkspacePresentationStyle", true), true);
            return Activator.CreateInstance(assembly.GetType("Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics." + name, true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { new View(), style }, null);
        }

        /// <summary>
        /// Builds the grids the same way as the objects, then links them to the workspace mock.
        /// </summary>
        private IWorkspaceGrids CreateGrids()
        {
            var grids = (IWorkspaceGrids)Create("WorkspaceGrids");
            // The workspace passes on the changes of its grids as its own.
            grids.GetType().GetEvent("Changed").AddEventHandler(grids, new EventHandler<ChangedEventArgs>((s, e) => session.Workspace.Raise(w => w.Changed += null, e)));
            return grids;
        }
    }
}
