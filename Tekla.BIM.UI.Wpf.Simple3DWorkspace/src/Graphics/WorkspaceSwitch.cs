namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// Key of a switch kept by the manipulator; a switch never set reads as DefaultValue.
    /// </summary>
    public sealed class WorkspaceSwitch<TValue>
    {
        public WorkspaceSwitch(TValue defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public TValue DefaultValue { get; private set; }
    }
}
