using System.Collections.Generic;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation
{
    /// <summary>
    /// A behaviour that holds the input while it is on top: input it does not answer stops here
    /// (Break). Devices lists the pointers it follows; the mouse counts as MouseId.
    /// </summary>
    public abstract class ModalBehavior : Behavior
    {
        private readonly HashSet<int> devices = new HashSet<int>();

        protected ICollection<int> Devices
        {
            get { return devices; }
        }

        protected int MouseId
        {
            get { return -1; }
        }

        protected bool IsMouse
        {
            get { return devices.Contains(MouseId); }
        }

        protected override Response Unhandled()
        {
            return Response.Break();
        }
    }
}
