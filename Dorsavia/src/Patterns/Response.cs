using System;
using System.Collections.Generic;
using System.Text;
using Dorsavia.Types;

namespace Dorsavia.Patterns
{
    /// <summary>
    /// A response to a request, carrying a status code and an optional operation result.
    /// </summary>
    [SerializableClass]
    public class Response : IDukeSerializableObject
    {
        /// <summary>
        /// The constant status code corresponding to request success.
        /// </summary>
        public const String StatusCodeSuccessOk = "Ok";
        /// <summary>
        /// The constant status code corresponding to inability to execute an operation, because the request object has no operation definition.
        /// </summary>
        public const String StatusCodeClientErrorBadOrMissingArguments = "BadOrMissingArguments";
        /// <summary>
        /// The constant status code corresponding to inability to execute an operation, because the request object is bad or otherwise invalid.
        /// </summary>
        public const String StatusCodeClientErrorBadRequest = "BadRequest";
        /// <summary>
        /// The constant status code corresponding to an unauthorized request.
        /// </summary>
        public const String StatusCodeClientErrorUnauthorized = "Unauthorized";
        /// <summary>
        /// The constant status code corresponding to a forbidden request.
        /// </summary>
        public const String StatusCodeClientErrorForbidden = "Forbidden";
        /// <summary>
        /// The constant status code corresponding to an internal server error.
        /// </summary>
        public const String StatusCodeServerErrorInternalServerError = "InternalServerError";
        /// <summary>
        /// The constant status code corresponding to a request for an operation which is not implemented.
        /// </summary>
        public const String StatusCodeServerErrorNotImplemented = "NotImplemented";
        /// <summary>
        /// The duke-serializable class path.
        /// </summary>
        public const String DefaultSerializedClassPath = "Dorsavia.Patterns";

        /// <summary>
        /// Response ID
        /// </summary>
        private Guid? _responseId;
        /// <summary>
        /// Parent serializable object.
        /// </summary>
        private IDukeSerializableObject _parent;

        /// <summary>
        /// The status code.
        /// </summary>
        [SerializableField("statusCode", 64)]
        private String _statusCode;

        /// <summary>
        /// Plain-text, human-readable error message. This is regarded as a short message intended to be readily presentable to application end-users as-is without modification or localization. This might be a generic error message to limit security risks, or it might be a more specific error message which has been authored and explicitly released by the server application developers to client application end-users. In either case the error message is expected to be intended as-is for presentation to application end-users, requiring no modifications and no need to access or consider more detailed error information, such an error code or technical error message. This is a mandatory attribute typically present only in responses having error status code, and expected to be empty in responses having success status code.
        /// </summary>
        [SerializableField("errorMessage", 512)]
        private String _errorMessage;

        /// <summary>
        /// Technical error message. This should be regarded as a verbose technical error message, considered useful for debugging, logging and analysis purposes. This could contain stack trace information or such. This is an optional attribute, present only in responses having error status code, and expected to be empty in responses having success status code.
        /// </summary>
        [SerializableField("errorTechnical", 2048)]
        private String _errorTechnical;

        /// <summary>
        /// The <b>OperationResult</b> object.
        /// </summary>
        [SerializableField("operationResult")]
        private readonly IList<OperationResult> _operationResult = new List<OperationResult>(1);

        /// <summary>
        /// Initializes a new instance of Response class with status code "Ok".
        /// </summary>
        public Response()
            : this(StatusCodeSuccessOk)
        {
        }

        /// <summary>
        /// Create a new response with the specified status.
        /// </summary>
        /// <param name="status">The status code to set.</param>
        public Response(String status)
            : this(status, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of Response class with specified status code.
        /// </summary>
        /// <param name="status">The status code to set.</param>
        /// <param name="result">The result to set.</param>
        public Response(String status, OperationResult result)
        {
            // The status is stored as given, with no check against the constants above. A null
            // status makes IsRequestSuccessful return false.
            _statusCode = status;
            // A null result leaves the list empty, so the OperationResult getter returns null
            // rather than reading a null element.
            if (result != null)
            {
                _operationResult.Add(result);
            }
        }

        /// <summary>
        /// Response ID
        /// </summary>
        public Guid? Id
        {
            get { return _responseId; }
            set { _responseId = value; }
        }
        /// <summary>
        /// Parent serializable object.
        /// </summary>
        public IDukeSerializableObject ParentObject
        {
            get { return _parent; }
            set { _parent = value; }
        }

        /// <summary>
        /// The status code.
        /// </summary>
        public String StatusCode
        {
            get { return _statusCode; }
            set { _statusCode = value; }
        }

        /// <summary>
        /// Plain-text, human-readable error message. This is regarded as a short message intended to be readily presentable to application end-users as-is without modification or localization. This might be a generic error message to limit security risks, or it might be a more specific error message which has been authored and explicitly released by the server application developers to client application end-users. In either case the error message is expected to be intended as-is for presentation to application end-users, requiring no modifications and no need to access or consider more detailed error information, such an error code or technical error message. This is a mandatory attribute typically present only in responses having error status code, and expected to be empty in responses having success status code.
        /// </summary>
        public String ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        /// <summary>
        /// Technical error message. This should be regarded as a verbose technical error message, considered useful for debugging, logging and analysis purposes. This could contain stack trace information or such. This is an optional attribute, present only in responses having error status code, and expected to be empty in responses having success status code.
        /// </summary>
        public String ErrorTechnical
        {
            get { return _errorTechnical; }
            set { _errorTechnical = value; }
        }


        /// <summary>
        /// Gets/Sets the <b>OperationResult</b> object.
        /// </summary>
        public OperationResult OperationResult
        {
            // The result is held in a list of at most one element for the serializer. This
            // property exposes only the first element, or null when the list is empty.
            get {
                OperationResult operationResult = null;
                if (_operationResult.Count > 0)
                {
                    operationResult = _operationResult[0];
                }
                return operationResult;
            }
            set
            {
                // Clearing first keeps the list at zero or one element. Assigning null empties it
                // and does not store a null entry.
                _operationResult.Clear();
                if (value != null)
                {
                    _operationResult.Add(value);
                }
            }
        }

        #region Overrides of Object

        /// <summary>
        /// Provides {@code String} representation of this object. String representation of this object is intended mainly for debugging purposes, and is <i><b>not</b></i> intended for inter-process communication of {@code Response} objects in any capacity.
        /// </summary>
        /// <returns>A {@code String} representation of this object.</returns>
        public override String ToString()
        {
            // Null error fields are left out, while empty strings still print as a pair of quotes,
            // for example StatusCode: BadRequest, ErrorMessage: "".
            StringBuilder sb = new StringBuilder();
            sb.Append("StatusCode: ");
            sb.Append(_statusCode);

            if (_errorMessage != null)
            {
                sb.Append(", ErrorMessage: \"");
                sb.Append(_errorMessage);
                sb.Append('"');
            }
            if (_errorTechnical != null)
            {
                sb.Append(", ErrorTechnical: \"");
                sb.Append(_errorTechnical);
                sb.Append('"');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Gets whether the response was successful.
        /// </summary>
        /// <returns>True, if the request has been a success, otherwise false.</returns>
        public Boolean IsRequestSuccessful()
        {
            // The comparison is ordinal, so only the exact text "Ok" counts. "ok", "OK" and a null
            // status all return false.
            return StatusCodeSuccessOk.Equals(_statusCode, StringComparison.Ordinal);
        }

        /// <summary>
        /// Gets whether the request had an operation result, and that operation result was a success.
        /// </summary>
        /// <returns>True of the request had an operation result, and that operation result was a success, otherwise false.</returns>
        public Boolean IsOperationSuccessful()
        {
            // A successful request with no operation result still returns false here. The && order
            // keeps IsSuccessful from being called on a null result.
            return this.IsRequestSuccessful() && (this.OperationResult != null) && this.OperationResult.IsSuccessful();
        }
        #endregion
    }
}
