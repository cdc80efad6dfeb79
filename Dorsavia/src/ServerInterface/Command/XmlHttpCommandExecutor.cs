using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Web;

using Dorsavia.Commands;
using Dorsavia.Diagnostics;
using Dorsavia.Networking.Http;
using Dorsavia.Patterns;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    using Command = Dorsavia.Commands.Command;

    /// <summary>
    /// Service interface for command executor that executes commands by sending them to the given service
    /// endpoint url, using XMLHttpRequest.
    /// </summary>
    public class XmlHttpCommandExecutor : ICommands
    {
		/// <summary>
		/// Creates a command executor that that invokes commands in the given service endpoint.
		/// </summary>
		/// <param name="serviceEndpointUrl">URL to the command service endpoint: commands are sent
		/// to that URL using XMLHttpRequest.</param>
        public XmlHttpCommandExecutor(Uri serviceEndpointUrl)
        {
			ServiceEndpointUrl = serviceEndpointUrl;
        }
        
        #region Interface Command.ICommandExecutor

        /// <summary>
        /// Executes the given command in the commands service endpoint, using XMLHttpRequest.
        /// </summary>
        /// <param name="command">Command to execute in the commands service endpoint.</param>
        /// <returns>Response to executing the command.</returns>
		[OperationContract]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.Wrapped, ResponseFormat = WebMessageFormat.Xml, UriTemplate = "XMLCommandServlet")]
		public Response ExecuteCommand(Command command)
        {
			return ExecuteCommandByXmlHttpRequest(command);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Gets or sets the endpoint url to invoke commands in, using XMLHttpRequest.
        /// </summary>
        public Uri ServiceEndpointUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Executes the given command by sending a HTTP POST request to the service end point
        /// using XMLHttpRequest.
        /// </summary>
        /// <param name="command">Command to execute.</param>
        /// <returns>Response to executing command. This should always be non-null and return true for
        /// IsRequestSuccessful if the XMLHttpRequest returns the command without modifications (returning
        /// of command is done by the back-end logic that runs in the server).</returns>
		protected Response ExecuteCommandByXmlHttpRequest(Command command)
        {
            Response retval = null;
            StringBuilder contentBuilder = new StringBuilder();
            TextWriter contentWriter = new StringWriter(contentBuilder, CultureInfo.InvariantCulture);

            // serialize request object
            DukeXmlSerializer serializer = new DukeXmlSerializer();
		    // The command is serialized with the invariant culture, so the XML does not depend on
		    // the user's regional settings.
		    serializer.Serialize(command, contentWriter);
            contentWriter.Close();
            String xmlContent = contentBuilder.ToString();

            Logger.Instance.AddEntry(new LogEntry(
                EventType.Info,
                5,
                "Executing: " + command + ", sending XML to server, length: " + xmlContent.Length
            ));

            XmlHttpRequest xmlHttpRequest = new XmlHttpRequest();
            xmlHttpRequest.Post(this.ServiceEndpointUrl, xmlContent);

            Logger.Instance.AddEntry(new LogEntry(
                EventType.Info,
                5,
                "Send ready, response XML: " + xmlHttpRequest.XmlResponse
            ));

            TextReader xmlResponseReader = null;
            // A missing response body gives a null result, not an exception. Callers that call
            // IsRequestSuccessful on the result without checking for null get a
            // NullReferenceException, which ProcessCommand and ProcessQueuedCommand catch and
            // treat as a failed send.
            if (xmlHttpRequest.XmlResponse != null)
            {
                StringReader xmlResponseStringReader = new StringReader(xmlHttpRequest.XmlResponse);
                xmlResponseReader = xmlResponseStringReader;
            }
            if (xmlResponseReader != null)
            {
                IDukeSerializableObject deserializedObject = serializer.Deserialize(xmlResponseReader);
                // Any deserialized object that is not a Response is logged as an error and
                // reported as null.
                if ((deserializedObject != null) && (typeof(Response).IsAssignableFrom(deserializedObject.GetType())))
                {
                    retval = (Response)deserializedObject;
                }
                else
                {
                    Logger.Instance.AddEntry(new LogEntry(EventType.Error, 3, "XmlHttpCommandExecutor: failed to deserialize response object for response to executing: " + command));
                }
                xmlResponseReader.Close();
            }
            else
            {
                Logger.Instance.AddEntry(new LogEntry(EventType.Error, 3, "XmlHttpCommandExecutor: no response XML received in response to executing: " + command));
            }
            return retval;
        }

        #endregion

    }
}
