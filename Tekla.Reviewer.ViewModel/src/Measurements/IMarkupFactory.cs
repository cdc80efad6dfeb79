/*
 * Markup factory contract: CanCreate tests a measurement, Create builds its markup with a format
 * string.
 */
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Measurements
{
	public interface IMarkupFactory
	{
		bool CanCreate(Measurement measurement);

		IMarkup Create(Measurement measurement, string format);
	}
}
