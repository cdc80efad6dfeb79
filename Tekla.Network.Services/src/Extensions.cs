/*
 * Raises events without a prior null check and turns a failed Response into a
 * NetworkServiceException; IErrorObserver lets another component be handed exceptions.
 */
using System;
using Dorsavia.Patterns;

namespace Tekla.Network.Services
{
    internal interface IErrorObserver
    {
        void Error(Exception error);
    }


    internal static class Extensions
    {
        /// <summary>
        /// If nobody is subscribed the call does nothing, so callers can raise events freely.
        /// </summary>
        public static void Raise(this EventHandler eventHandler, object sender, EventArgs e)
        {
            if (eventHandler != null)
                eventHandler(sender, e);
        }

        public static void Raise<TEventArgs>(this EventHandler<TEventArgs> eventHandler, object sender, TEventArgs e) where TEventArgs : EventArgs
        {
            if (eventHandler != null)
                eventHandler(sender, e);
        }

        /// <summary>
        /// The request check runs first, so a transport failure reports the response's StatusCode;
        /// the operation's ResultCode is used only after the request itself succeeded.
        /// </summary>
        public static void ThrowIfError(this Response response)
        {
            if (response == null)
                throw new ArgumentNullException("response");

            if (!response.IsRequestSuccessful())
                throw new NetworkServiceException(
                    response.ErrorMessage, response.ErrorTechnical, response.StatusCode);

            if (!response.IsOperationSuccessful())
                throw new NetworkServiceException(
                    response.OperationResult.ErrorMessage,
                    response.OperationResult.ErrorTechnical, response.OperationResult.ResultCode);
        }
    }
}
