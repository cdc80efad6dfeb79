using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;

namespace Tekla.Reviewer.ViewModel.ModelView
{
    /// <summary>
    /// Joystick-style navigation action that is initialized once and then driven by direction
    /// vectors.
    /// </summary>
    public interface IJoystickAction
    {
        /// <summary>
        /// Initialize the action
        /// </summary>
        /// <param name="geometry">the geometry points to give visualisation</param>
        void Initialize(GeometryPoint geometry = null);

        /// <summary>
        /// Performs the action.
        /// </summary>
        /// <param name="direction">The direction from the origin with deviation values</param>
        void Action(Vector2 direction);
    }
}
