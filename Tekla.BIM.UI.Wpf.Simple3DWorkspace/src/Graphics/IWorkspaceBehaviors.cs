using System.Collections.Generic;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// The behaviour stack of a workspace; index 0 gets the input first.
    /// </summary>
    public interface IWorkspaceBehaviors : IList<IBehavior>
    {
    }
}
