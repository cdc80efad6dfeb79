/*
 * Asks the online service for the latest available client version, either by blocking or through
 * Async.Run with a completion event. The installation id is computed once, when the instance is
 * built, and is kept for the instance's lifetime. Network errors go through the shared Call
 * helper, which notifies the error observers and then rethrows.
 */
using System;
using System.ComponentModel.Composition;
using Tekla.ArrowheadOnline.Client;
using Tekla.ArrowheadOnline.Client.Commands;
using Tekla.Diagnostics;
using Dorsavia.Patterns;
using Dorsavia.ObjectModel;

namespace Tekla.Network.Services
{
    [Export(typeof(IApplicationDeployment))]
    internal sealed class ApplicationDeployment : NetworkService, IApplicationDeployment
    {
        #region Auxiliary properties

        public string InstallationId { get; private set; }

        #endregion

        #region ctor

        public ApplicationDeployment()
        {
            InstallationId = Installation.ComputeInstallationId();
        }

        #endregion Methods

        #region IApplicationDeployment members

        public event EventHandler<CheckForUpdateCompletedEventArgs> CheckForUpdateCompleted;

        public string CheckForUpdate()
        {
            // A result of another type (or none) gives null, not an exception.
            Response response = Call(Installation.FetchLatestAvailableClientVersion);

            var result =
                response.OperationResult as FetchLatestAvailableClientVersionResult;

            if (result == null)
            {
                return null;
            }

            return result.LatestVersion;
        }

        public void CheckForUpdateAsync()
        {
            // Exceptions thrown by CheckForUpdate are not rethrown here. They travel in the event
            // args, and the result is taken only when the task reports no exception.
            Async.Run(() => CheckForUpdate()).ContinueInCurrentContext(
                t => CheckForUpdateCompleted.Raise(
                    this,
                    new CheckForUpdateCompletedEventArgs(t.Exception == null ? t.Result : null, t.Exception, t.IsCanceled, null)));
        }

        #endregion
    }
}
