/*
 * Nests an enum choosing both axes, only X, or only Y.
 */
namespace Tekla.Reviewer.UserInterface.ProjectWorkspace
{
    public static class FollowedAxisEnum
    {
        public enum FollowedAxisType
        {
            Both,
            X,
            Y
        }
    }
}
