/*
 * Composes only the measure tool controller, found by name, with a mocked tool and measurements
 * and a real Tools, then drives the tool through the controller's named command handlers and
 * through Tools. A second test gives the freehand eraser a pen contact and an eraser contact to
 * see which one starts erasing.
 */
namespace Tekla.Reviewer.ViewModel.Tests
{
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Windows;
    using Moq;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
    using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Behaviors;
    using Tekla.Reviewer.Primitives.Logic;
    using Tekla.Reviewer.ViewModel.Measurements;
    using Tekla.Reviewer.ViewModel.Redlining;
    using Tekla.WPF.Composition;
    using Xunit;

    /// <summary>
    /// The 3D view tools: the measure tool's commands and the pen's eraser end.
    /// </summary>
    public sealed class ToolsTests
    {
        [Fact]
        public void TheMeasureCommandTurnsTheToolOnThroughTheToolsSoEscapeTurnsItOff()
        {
            var tool = new Mock<IMeasureTool>();
            var tools = new Tools();
            // The catalog holds just the controller; everything it imports is supplied below by
            // ComposeExportedValue.
            var container = new CompositionContainer(new TypeCatalog(
                typeof(IMeasureTool).Assembly.GetType("Tekla.Reviewer.ViewModel.Measurements.MeasureToolController")));
            container.ComposeExportedValue(tool.Object);
            container.ComposeExportedValue(Mock.Of<IMeasurements>());
            container.ComposeExportedValue<ITools>(tools);

            container.GetExportedValue<CommandHandler>("Measurement.ToggleActivate")();
            Assert.Same(tool.Object, tools.ActiveTool);
            tool.Verify(t => t.Activated());

            // Deactivated is expected here only because the toggle made the mock the active tool
            // of Tools.
            tools.Deactivate();
            tool.Verify(t => t.Deactivated());

            // Switching on and then off through the bool handler leaves Tools with no active tool.
            container.GetExportedValue<CommandHandler<bool>>("Measurement.Activate")(true);
            container.GetExportedValue<CommandHandler<bool>>("Measurement.Activate")(false);
            Assert.Null(tools.ActiveTool);
        }

        [Fact]
        public void OnlyThePensEraserEndErases()
        {
            var workspace = new Mock<IWorkspace> { DefaultValue = DefaultValue.Mock };
            var eraser = new FreehandEraser();

            // A pen contact gives a continue result, while an eraser contact hands over to a modal
            // eraser.
            Assert.True(eraser.ToolDown(workspace.Object, new TouchPoint(1, new Point(), ContactType.Pen)).IsContinue);
            Assert.IsType<ModalFreehandEraser>(eraser.ToolDown(workspace.Object, new TouchPoint(2, new Point(), ContactType.Eraser)).Target);
        }
    }
}
