/*
 * Declares a two-step contract: check whether an item can get a popup, then build that WPF
 * element.
 */
namespace Tekla.Reviewer.UserInterface.Contracts
{
	public interface IPrimitivePopupProvider
	{
		bool CanProvidePopup(object item);
		System.Windows.UIElement GetPopup(object item);
	}
}
