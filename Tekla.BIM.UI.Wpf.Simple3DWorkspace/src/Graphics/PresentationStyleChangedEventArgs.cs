using Tekla.BIM.UI.Wpf.Simple3DWorkspace;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
	/// <summary>
	/// EventArgs used with Graphics::PresentationStyleChanged -notify
	/// </summary>
	public class PresentationStyleChangedEventArgs : ChangedEventArgs
	{
		/// <summary>
		/// Creates a new instance of this object
		/// </summary>
		public PresentationStyleChangedEventArgs()
		{
		}

		/// <summary>
		/// Empty instance of this object
		/// </summary>
		public static readonly PresentationStyleChangedEventArgs Empty
			= new PresentationStyleChangedEventArgs();
	}
}
