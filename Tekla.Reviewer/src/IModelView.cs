namespace Tekla.Reviewer
{
    /// <summary>
    /// Creates and deletes the default view.
    /// </summary>
    public interface IModelView
    {
        /// <summary>
        /// Creates the default view.
        /// </summary>
        void CreateDefaultView();
        /// <summary>
        /// Delete the default view.
        /// </summary>
        void DeleteDefaultView();
    }
}
