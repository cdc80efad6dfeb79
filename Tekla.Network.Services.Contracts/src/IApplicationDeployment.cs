using System;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains functionality for checking updates for an application.
    /// </summary>
    public interface IApplicationDeployment
    {   
        /// <summary>
        /// Checks for updates to an application synchronously.
        /// </summary>
        /// <returns>The latest available version string.</returns>
        string CheckForUpdate();

        /// <summary>
        /// Checks for updates to an application asynchronously.    
        /// </summary>
        void CheckForUpdateAsync();

        /// <summary>
        /// Gets the installation id of the application checking its updates.
        /// </summary>
        string InstallationId { get; }

        /// <summary>
        /// The event that gets fired when the application checks its updates have been completed.
        /// </summary>
        event EventHandler<CheckForUpdateCompletedEventArgs> CheckForUpdateCompleted;
    }
}
