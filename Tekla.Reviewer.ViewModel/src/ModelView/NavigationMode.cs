using System.ComponentModel.Composition;
using Tekla.BIM.Toolkit;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D;

namespace Tekla.Reviewer.ViewModel.ModelView
{
    /// <summary>
    /// What dragging with the left mouse button does in the 3D view: rotate, pan, walk or turn
    /// the head.
    /// </summary>
    [Export(typeof(NavigationMode))]
    public sealed class NavigationMode : BindingSource
    {
        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { private get; set; }

        public NavigationModes CurrentMode
        {
            get { return Workspace.Manipulator.GetSwitch(CommonSwitches.BehaviorMode); }
            set
            {
                if (CurrentMode != value)
                {
                    Workspace.Manipulator.SetSwitch(CommonSwitches.BehaviorMode, value);
                    RaisePropertyChanged("CurrentMode");
                }
            }
        }
    }
}
