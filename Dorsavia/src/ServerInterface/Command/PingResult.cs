using System;
using Dorsavia.Commands;
using Dorsavia.Patterns;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// The result returned when executing a {@code Ping} command.
    /// </summary>
    [SerializableClass]
    public class PingResult : OperationResult
    {
        /// <summary>
        /// The {@code pingData} attribute of the {@code Ping} command given as execution parameter.
        /// </summary>
        [SerializableField("pingData", 1024)]
        private String _pingData;
        /// <summary>
        /// Create an empty instance.
        /// </summary>
        public PingResult() : base()
        {
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="resultCode">Result code of the execution.</param>
        public PingResult(String resultCode)
            : this(resultCode, null)
        {
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="resultCode">Result code of the execution.</param>
        /// <param name="pingData">The { Ping} value to be returned in this result.</param>
        public PingResult(String resultCode, String pingData)
            : this(resultCode, pingData, null, null)
        {
        }

        /// <summary>
        /// Create a new instance.
        /// </summary>
        /// <param name="resultCode">Result code of the execution.</param>
        /// <param name="pingData">The { Ping} value to be returned in this result.</param>
        /// <param name="errorMessage">Plain-text, human-readable error message, if the execution fails.</param>
        /// <param name="errorTechnical">Technical error message, if the execution fails.</param>
        public PingResult(String resultCode, String pingData, String errorMessage, String errorTechnical)
            : base(resultCode, errorMessage, errorTechnical)
        {
            // All shorter constructors end here, passing null for the missing error texts and ping
            // data. The value is set through the property after the base constructor has run.
            PingData = pingData;
        }


        /// <summary>
        /// The {@code pingData} attribute of the {@code Ping} command given as execution parameter.
        /// </summary>
        public String PingData
        {
            get { return _pingData; }
            set { _pingData = value; }
        }
    }
}
