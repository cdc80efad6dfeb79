using System;
using Dorsavia.Commands;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// A command whose execution returns the given {@code pingData} parameter value in the {@code pingData} attribute of the result {@code PingResult}.
    /// </summary>
    [SerializableClass]
    public class Ping : Dorsavia.Commands.Command
    {
        /// <summary>
        /// Data to be returned in the result.
        /// </summary>
        [SerializableField("pingData", 1024)]
        private String _pingData;

        /// <summary>
        /// Create a new empty instance.
        /// </summary>
        public Ping() : base()
        {
        }

        /// <summary>
        /// Create a new instance with specified ping data.
        /// </summary>
        /// <param name="pingData">Data to return in the result.</param>
        public Ping(String pingData) : this()
        {
            // A PingResult is expected to echo this value in its PingData.
            _pingData = pingData;
        }

        /// <summary>
        /// Data to be returned in the result.
        /// </summary>
        public String PingData
        {
            get { return _pingData; }
            set { _pingData = value; }
        }

    }
}
