using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;


namespace Tekla.Reviewer.UserInterface.AttachedBehaviour
{
	/// <summary>Scrolls to the end of the ScrollViewer to expose the last part of its content.</summary>
    public class ScrollToEndAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Does nothing when attached to anything other than a ScrollViewer.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            if (AssociatedObject is ScrollViewer)
            {
                (AssociatedObject as ScrollViewer).ScrollToEnd();
            }
        }
    }
}
