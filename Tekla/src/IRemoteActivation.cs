namespace Tekla
{
    /// <summary>
    /// Provides functionality for receiving pointer and color input from a remote source.
    /// </summary>
    public interface IRemoteActivation
    {
        /// <summary>
        /// Gets a value indicating whether the remote activation is active.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if active; otherwise <see langword="false"/>.
        /// </returns>
        bool IsActive();

        /// <summary>
        /// Handles a pointer going down at the specified position.
        /// </summary>
        bool PointDown(int x, int y, int id, int type);

        /// <summary>
        /// Handles a pointer moving to the specified position.
        /// </summary>
        bool PointMove(int x, int y, int id, int type);

        /// <summary>
        /// Handles a pointer going up at the specified position.
        /// </summary>
        bool PointUp(int x, int y, int id, int type);

        /// <summary>
        /// Handles a change of color.
        /// </summary>
        bool ColorChange(string color);
    }
}
