/*
 * Two static switches shared by every user of this class: a navigation mode that starts at Rotate
 * and a pen color that starts at red.
 */
using System.Drawing;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics.Manipulation.Navigation3D
{
	public static class CommonSwitches
	{
		#region Public Fields

		public static readonly WorkspaceSwitch<NavigationModes> BehaviorMode = new WorkspaceSwitch<NavigationModes>(NavigationModes.Rotate);
		public static readonly WorkspaceSwitch<Color> PenColor = new WorkspaceSwitch<Color>(Color.Red);

		#endregion
	}
}
