using System.Collections.Generic;
using SF = Dorsavia.Types.SerializableFieldAttribute;
using System;
using System.Text;
using Dorsavia.Types;
namespace Dorsavia.Patterns
{
    /// <summary>
    /// A serializable class that represents the end result of a (web) service method invocation. The basic content of this class is as follows:
    /// ALWAYS: end result code, eg. "Success", "Failed".
    /// OPTIONAL: additional general "display message", always human readable. Depending on the implementation, language used in display messages
    /// may be e.g. Finnish or English. It is best to assume English language text to be used for display messages, when code reading them.
    /// OPTIONAL: additional "technical message" containing a description of an error encountered at (web) service call. Technical messages may
    /// contain eg. exception stack traces off service side.
    /// OPTIONAL: optionally contains other operation results as children.
    /// </summary>
    [SerializableClass]
    public class OperationResult : IDukeSerializableObject
    {
        /// <summary>
        /// Namespace under which this class is named when serialized.
        /// </summary>
        public const string DefaultSerializedClassPath = "Dorsavia.Patterns";

        #region Operation result constants
        /// <summary>
        /// Admissible result code value for "Success".
        /// </summary>
        public const string ResultCodeSuccess = "Success";

        /// <summary>
        /// Admissible result code value for "Failed".
        /// </summary>
        public const string ResultCodeFailed = "Failed";

        /// <summary>
        /// Admissible result code value for "Partially failed".
        /// </summary>
        public const string ResultCodePartiallyFailed = "PartiallyFailed";

        /// <summary>
        /// Admissible result code value for "Bad or missing arguments".
        /// </summary>
        public const string ResultCodeBadOrMissingArguments = "BadOrMissingArguments";

        /// <summary>
        /// Admissible result code value for "Unauthorized".
        /// </summary>
        public const string ResultCodeUnauthorized = "Unauthorized";

        /// <summary>
        /// Admissible result code value for "Forbidden".
        /// </summary>
        public const string ResultCodeForbidden = "Forbidden";

        /// <summary>
        /// Admissible result code value for "Internal operation error".
        /// </summary>
        public const string ResultCodeInternalOperationError = "InternalOperationError";
        #endregion
        
        #region Operation result serializable fields
        /// <summary>
        /// The lengths in these attributes (64, 512, 2048) are the serialized maximums for each
        /// field.
        /// </summary>
        [SF("resultCode", 64)]
        private string _resultCode;

        [SF("errorMessage", 512)]
        private string _errorMessage;

        [SF("errorTechnical", 2048)]
        private string _errorTechnical;

        /// <summary>
        /// In case of "child operation results", this container is an ordered list of the children. This makes sense at least in a batch update, where
        /// parent operation result consists of the "main" result of the batch update operation (status of the command batch as a whole...), and child operation results
        /// of each single operation in the batch: OK, OK, Failed(exception, ...), OK, Unauthorized, Partially Successful (transaction progress lost), OK
        /// </summary>
        [SF("childOperationResults", SerializableFieldRelation.OneToMany)]
        private IList<OperationResult> _childOperationResults = new List<OperationResult>(1);
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs a new OperationResult with no result code.
        /// </summary>
        public OperationResult()
        {
            //NOP
        }

        /// <summary>
        /// Constructs a new OperationResult with the given attributes. Display message and technical message are left null.
        /// </summary>
        /// <param name="resultCode">The result code for this result.</param>
        public OperationResult(string resultCode)
        {
            _resultCode = resultCode;
        }

        /// <summary>
        /// Constructs a new OperationResult with the given attributes. 
        /// </summary>
        /// <param name="resultCode">The result code for this result.</param>
        /// <param name="errorMessage">The display message for this result, or null if no "user friendly information" related to the result is wished for.
        /// Depending on implementation, may describe eg. what went wrong in this operation result. Depending on implementation, display messages may
        /// be eg. in Finnish or in English. It best to assume English language text for display messages.</param>
        public OperationResult(string resultCode, string errorMessage, string errorTechnical)
        {
            _resultCode = resultCode;
            _errorMessage = errorMessage;
            _errorTechnical = errorTechnical;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="copy"></param>
        public OperationResult(OperationResult copy)
        {
            // A null argument throws NullReferenceException here.
            _resultCode = copy._resultCode;
            _errorMessage = copy._errorMessage;
            _errorTechnical = copy._errorTechnical;
            // The child list is shared, not copied: adding a child to the copy also adds it to the
            // original.
            _childOperationResults = copy._childOperationResults;
        }
        #endregion

        #region Dorsavia.Types.IDukeSerializableObject interface methods and properties
        /// <summary>
        /// Auto-properties, so Id and ParentObject are not among the serialized fields above.
        /// </summary>
        public Guid? Id
        {
            get;
            set;
        }

        public IDukeSerializableObject ParentObject
        {
            get;
            set;
        }

        /// <summary>
        /// In case of "child operation results", this container specifies child operation results. This makes most sense for example for reporting of
        /// operations which affected multiple objects: each object status report makes sense, and indicates e.g. that the transaction failed at operation
        /// number X but updates prior the X have been successful).
        /// </summary>
        public IList<OperationResult> ChildOperationResults 
        {
            get
            {
                return _childOperationResults;
            }
        }
        #endregion

        #region Dorsavia.Patterns.OperationResult properties
        public string ErrorTechnical 
        {
            get 
            {
                return _errorTechnical;
            }
            set 
            {
                _errorTechnical = value;
            }
        }

        /// <summary>
        /// Specifies the human readable error message, if any.
        /// </summary>
        public string ErrorMessage 
        {
            get 
            {
                return _errorMessage;
            }
            set 
            {
                _errorMessage = value;
            }
        }

        /// <summary>
        /// Specifies the result code of this operation. OperationResult.ResultCodeSuccess upon successful completion of the
        /// operation, some other result value upon operation error.
        /// </summary>
        public string ResultCode 
        {
            get 
            {
                return _resultCode;
            }
            set 
            {
                _resultCode = value;
            }
        }
        #endregion

        #region System.Object excess methods
        /// <summary>
        /// Transforms this instance into a printable string form.
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            // A null result code appends nothing, giving "ResultCode: "; the messages are appended
            // only when non-null.
            sb.Append("ResultCode: ");
            sb.Append(_resultCode);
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
        #endregion

        /// <summary>
        /// Only an exact, case-sensitive "Success" counts; null, PartiallyFailed or any other code
        /// returns false. Child results are not consulted.
        /// </summary>
        public bool IsSuccessful()
        {
            return ResultCodeSuccess.Equals(_resultCode, StringComparison.Ordinal);
        }
    }
}
