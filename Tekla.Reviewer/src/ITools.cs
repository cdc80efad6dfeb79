using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;

namespace Tekla.Reviewer
{
    /// <summary>
    /// Manages tool states.
    /// </summary>
    public interface ITools
    {
        /// <summary>
        /// Activates the specified tool.
        /// </summary>
        /// <param name="tool">The tool.</param>
        void Activate(ITool tool);

        /// <summary>
        /// Toggles the specified tool.
        /// </summary>
        /// <param name="tool">The tool.</param>
        void Toggle(ITool tool);

        /// <summary>
        /// Deactivate the current tool.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Gets the active tool.
        /// </summary>
        ITool ActiveTool { get; }

        /// <summary>
        /// Settable, unlike ActiveTool, which changes only through Activate, Toggle and Deactivate.
        /// </summary>
        ITool DefaultTool { get; set; }
    }

    /// <summary>
    /// Defines a tool.
    /// </summary>
    public interface ITool
    {
        /// <summary>
        /// Called when the tool is activated.
        /// </summary>
        void Activated();

        /// <summary>
        /// Called when the tool is deactivated.
        /// </summary>
        void Deactivated();
    }
}
