namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
	using System.Windows;

	/// <summary>
	/// Closeable tab item used by <see cref="RightPanel"/>.
	/// </summary>
	public class RightPanelTabItem : CloseableTabItem
	{
		static RightPanelTabItem()
		{
			// Gives this tab item its own default style key, apart from the base closable tab's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(RightPanelTabItem), new FrameworkPropertyMetadata(typeof(RightPanelTabItem)));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RightPanelTabItem"/> class.
		/// </summary>
		public RightPanelTabItem()
			: base()
		{
		}
	}
}
