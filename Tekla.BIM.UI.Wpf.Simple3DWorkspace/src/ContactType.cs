namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace
{
    /// <summary>
    /// The numeric values are part of the IPC protocol, because the helper sends them as plain
    /// integers.
    /// </summary>
    public enum ContactType
    {
        Touch = 0,
        Pen = 1,
        Eraser = 2,
        // Another name of the touch contact.
        Finger = Touch
    }
}
