using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Net;
using System.Net.Security;
using System.ServiceModel;
using Dorsavia.Patterns;
using Tekla.ArrowheadOnline.Client;
using Tekla.ArrowheadOnline.Client.Commands;
using A2O = Tekla.ArrowheadOnline.Client;

namespace Tekla.Network.Services
{
    // This class has decision making logic for other network sevice classes. This class is not exported anywhere.
    public abstract class NetworkService
    {
        /// <summary>
        /// Filled by composition. Every observer is told about each failed call before the
        /// exception is rethrown.
        /// </summary>
        [ImportMany(typeof(IErrorObserver))]
        internal IEnumerable<IErrorObserver> ErrorHandlers { get; set; }

        /// <summary>
        /// Executes the given network call and returns the response. Handles exception handling in one place.
        /// </summary>
        /// <param name="operation">The network call that returns a response.</param>
        /// <returns>Response that is returned from operation.</returns>
        /// <exception cref="ArgumentNullException">Thrown if operation is null.</exception>
        /// <exception cref="System.Exception">Any exception that operation throws is passed forward.</exception>
        protected Response Call(Func<Response> operation)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            try
            {
                var response = operation.Invoke();
                // A response that carries an error is turned into an exception here, so it goes
                // through the same observer and rethrow path as a thrown failure.
                response.ThrowIfError();

                return response;
            }
            catch (EndpointNotFoundException ex)
            {
                DebugOutput.WriteLine(this, "No network connectivity: {0}", ex.Message);

                throw new NetworkServiceException(ex.Message, null, Response.StatusCodeServerErrorInternalServerError, ex);
            }
            catch (Exception ex)
            {
                foreach (var observer in ErrorHandlers)
                {
                    observer.Error(ex);
                }

                DebugOutput.WriteLine(this, "Error in network call: {0}", ex.Message);

                // Rethrowing with a bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Executes the one way network call and returns the void. Handles exception handling in one place.
        /// </summary>
        /// <param name="operation">The one way network call.</param>
        /// <exception cref="ArgumentNullException">Thrown if operation is null.</exception>
        /// <exception cref="System.Exception">Any exception that operation throws is passed forward.</exception>
        protected void CallOneWay(Action operation)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            try
            {
                // One-way calls have no response to check, so only thrown exceptions count as
                // failures here.
                operation.Invoke();
            }
            catch (Exception ex)
            {
                foreach (var observer in ErrorHandlers)
                {
                    observer.Error(ex);
                }

                DebugOutput.WriteLine(this, "Error in network call: {0}", ex.Message);

                throw;
            }
        }

        /// <summary>
        /// Runs once before the first use of any service. It sets a process-wide rule: a server
        /// certificate is accepted only when it has no SSL policy errors.
        /// </summary>
        static NetworkService()
        {
            ServicePointManager.ServerCertificateValidationCallback =
                (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
