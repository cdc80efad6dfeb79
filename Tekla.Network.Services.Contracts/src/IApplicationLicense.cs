using System;
using System.ComponentModel;

namespace Tekla.Network.Services
{
    /// <summary>
    /// Contains functionality for initializing an application's remaining evaluation period information.
    /// </summary>
    public interface IApplicationLicense
    {
        /// <summary>
        /// Activates an application's evaluation period synchronously. Please note that if one wants to get the evaluation period
        /// information, the function <see cref="ActivateAsync"/> needs to be called first.
        /// </summary>
        void Activate();

        /// <summary>
        /// Activates an application's evaluation period asynchronously. This function should at least be performed once to get the
        /// remaining evaluation period information. It can be performed though multiple times, but the actual activation is done
        /// only once.
        /// </summary>
        void ActivateAsync();

        /// <summary>
        /// Gets a value indicating if the application has activated. This is called when the application is started during the initializing phase,
        /// but it can also be called manually if needed.
        /// </summary>
        /// <returns><c>true</c> if activated; otherwise <c>false</c>.</returns>
        bool IsActivated { get; }

        /// <summary>
        /// Gets a value indicating if the application can be run. This depends on the products the user currently has assigned and
        /// on the evaluation period information.
        /// </summary>
        /// <returns><c>true</c> if the evaluation period has expired, otherwise <c>false</c>.</returns> 
        bool HasEvaluationExpired { get; }

        /// <summary>
        /// Gets the used amount of evaluation days as start-ups. In order to get the new correct value of this variable after
        /// one start-up, the value needs to be updated visible by a user simultaneously e.g. in the title bar by calling the 
        /// <see cref="ActivateAsync"/> function.
        /// </summary>
        int EvaluationStartUpsUsed { get; }

        /// <summary>
        /// Gets the remaining amount of evaluation days as start-ups that the application has.
        /// </summary>
        int EvaluationStartUpsLeft { get; }

        /// <summary>
        /// The event that gets fired when the license activation has been completed both successfully and unsuccessfully.
        /// </summary>
        event EventHandler<AsyncCompletedEventArgs> ActivateCompleted;
    }
}
