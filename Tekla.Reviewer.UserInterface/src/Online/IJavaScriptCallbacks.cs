/*
 * Declares one argument-free callback through which a login is requested.
 */
namespace Tekla.Reviewer.UserInterface.Online
{
    public interface IJavaScriptCallbacks
    {
        void RequestLogin();
    }
}
