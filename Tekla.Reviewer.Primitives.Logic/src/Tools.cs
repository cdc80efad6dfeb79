/*
 * Holds the active tool and notifies tools as it changes: the new tool is assigned first, then the
 * previous one gets Deactivated and the new one gets Activated. Toggle and Deactivate both fall
 * back to DefaultTool.
 */
using System.ComponentModel.Composition;

namespace Tekla.Reviewer.Primitives.Logic
{
    /// <summary>
    /// Keeps one tool active at a time; deactivating a tool returns to the default tool.
    /// </summary>
    [Export(typeof(ITools))]
    public sealed class Tools : ITools
    {
        public ITool ActiveTool { get; private set; }

        public ITool DefaultTool { get; set; }

        public void Activate(ITool tool)
        {
            if (ActiveTool == tool)
                return;
            var previous = ActiveTool;
            ActiveTool = tool;
            if (previous != null)
                previous.Deactivated();
            if (tool != null)
                tool.Activated();
        }

        public void Toggle(ITool tool)
        {
            if (ActiveTool == tool)
                Deactivate();
            else
                Activate(tool);
        }

        public void Deactivate()
        {
            // With the default tool active this clears to no tool; with any other tool active it
            // activates the default, or clears when DefaultTool is null.
            Activate(ActiveTool == DefaultTool ? null : DefaultTool);
        }
    }
}
