/*
 * Lets a view model ask a ListView to scroll an item into view. Setting the attached property to
 * an IScrollIntoView subscribes to its ScrollIntoView event, and each raised event passes its
 * Value to ListView.ScrollIntoView.
 */
using System.Windows;
using System.Windows.Controls;
using Tekla.Reviewer.ViewModel;


namespace Tekla.Reviewer.UserInterface.AttachedBehaviour
{
	public class ScrollIntoViewPropertyBehaviour
	{
	    public static readonly DependencyProperty ScrollIntoViewProperty = 
	                    DependencyProperty.RegisterAttached("ScrollIntoView", typeof(IScrollIntoView), typeof(ScrollIntoViewPropertyBehaviour), new FrameworkPropertyMetadata(null, OnScrollIntoViewChanged));

	    public static IScrollIntoView GetScrollIntoView(DependencyObject dependencyObject)
	    {
	        return (IScrollIntoView) dependencyObject.GetValue(ScrollIntoViewProperty);
	    }

	    public static void SetScrollIntoView(DependencyObject dependencyObject, IScrollIntoView value)
	    {
	        dependencyObject.SetValue(ScrollIntoViewProperty, value);
	    }

		private static void OnScrollIntoViewChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
		{
			// Because of the direct cast, the property can only be attached to a ListView or a
			// subclass; any other element type throws InvalidCastException.
			var listView = (ListView)dependencyObject;
		    IScrollIntoView value = GetScrollIntoView(listView);

			// Each change adds a handler to the newly set value, when there is one.
			if (value == null)
			{
				return;
			}
			value.ScrollIntoView += (sender, eventArgs) => listView.ScrollIntoView(eventArgs.Value);
		}
	}
}
