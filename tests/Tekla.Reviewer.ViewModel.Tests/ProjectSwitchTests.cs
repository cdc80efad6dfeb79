/*
 * Raises Removing for a model on the session's model parts mock and expects the project-switch
 * part to remove that model's associated grid from the 3D view exactly once.
 */
namespace Tekla.Reviewer.ViewModel.Tests
{
    using System;
    using Moq;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.ViewModel.Projects;
    using Xunit;

    /// <summary>
    /// What the project-switch part does to the 3D view as models come and go.
    /// </summary>
    public sealed class ProjectSwitchTests
    {
        private readonly Session session = new Session();

        [Fact]
        public void RemovedModelTakesItsGridsOutOfTheView()
        {
            session.CreateSwitchProject();
            var model = new Model(new ModelFile(Session.WriteFile("grid.ifc", "")));
            var grid = Mock.Of<IGrid>();
            // The mock reports one grid associated with the model's reference file.
            session.Workspace.Setup(w => w.Grids.GetAssociatedGrids(model.ReferenceFile)).Returns(new[] { grid });

            // This event is the only input; the part must react to it without being called
            // directly.
            session.ModelParts.Raise(p => p.Removing += null, new EventArgs<Model>(model));

            session.Workspace.Verify(w => w.Grids.Remove(grid), Times.Once());
        }
    }
}
