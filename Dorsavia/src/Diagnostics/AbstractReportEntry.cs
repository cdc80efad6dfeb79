using System;
using Dorsavia.Types;

namespace Dorsavia.Diagnostics
{
    /// <summary>
    /// Base of the entries sent to the server's usage report (see ReportEntries).
    /// </summary>
    [SerializableClass]
    public abstract class AbstractReportEntry : IDukeSerializableObject
    {
        private Guid? _id = Guid.NewGuid();

        [SerializableField("occurred")]
        private DateTime? _occurred = DateTime.UtcNow;

        public Guid? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public IDukeSerializableObject ParentObject { get; set; }
    }

    /// <summary>
    /// A report entry made during an end user's session.
    /// </summary>
    [SerializableClass]
    public abstract class EndUserReportEntry : AbstractReportEntry
    {
        [SerializableField("sessionId", 64)]
        private string _sessionId;

        public string SessionId
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }
    }

    /// <summary>
    /// Media event type.
    /// </summary>
    public enum MediaEventType
    {
        Undefined
    }
}
