namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D.Touch
{
    using System;

    public partial class BoardMessageProcessor
    {
        /// <summary>
        /// Runs the action; an exception of the given type (the board helper gone away, for
        /// example) is written to the debug output instead of reaching the dispatcher.
        /// </summary>
        private void TryAction<TException>(Action action) where TException : Exception
        {
            try
            {
                action();
            }
            catch (TException exception)
            {
                DebugOutput.WriteLine(this, "Board message failed: {0}", exception);
            }
        }
    }
}
