/*
 * Contract with one method, ResetToDefault, taking and returning nothing.
 */
namespace Tekla.Reviewer.ViewModel.ProjectWorkspace
{
    public interface IResetToDefault
    {
        void ResetToDefault();
    }
}
