using System.IO;
using System.Net;

namespace Dorsavia.Networking.Http
{
    /// <summary>
    /// Defines the headers of an HTTP request.
    /// </summary>
    public interface IHeaderAssembler
    {
        /// <summary>
        /// Defines the headers of the given request.
        /// </summary>
        /// <param name="request">The request whose headers are defined.</param>
        void DefineHeaders(HttpWebRequest request);
    }

    /// <summary>
    /// Writes the payload of an HTTP request.
    /// </summary>
    public interface IPayloadAssembler
    {
        /// <summary>
        /// Writes the payload to the given stream.
        /// </summary>
        /// <param name="outputStream">The request stream.</param>
        void WritePayload(Stream outputStream);
    }

    /// <summary>
    /// Handles the response of an HTTP request.
    /// </summary>
    public interface IResponseHandler
    {
        /// <summary>
        /// Handles the response read from the given stream.
        /// </summary>
        /// <param name="inputStream">The response stream.</param>
        void HandleResponse(Stream inputStream);
    }
}
