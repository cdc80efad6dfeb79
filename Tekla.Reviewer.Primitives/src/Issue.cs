using System.Xml.Serialization;
using Tekla.Common.Geometry;
using Tekla.Reviewer.Primitives.XmlFomatters;
using Vector3XmlFormatter = Tekla.Reviewer.Primitives.XmlFomatters.Vector3XmlFormatter;

namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// A finding of a rule check on model parts. Entities hold part identifiers
    /// (model file identifier + "/" + part id).
    /// </summary>
    public class Issue : Primitive
    {
        public static readonly string LibraryName = "issues";

        private int id;
        private IssueState state;
        private string assignedTo;
        private string[] entities = new string[0];
        private Vector3 markupPosition;
        private Segment3[] segments = new Segment3[0];
        private IssueDetails details;

        public Issue()
            : base(CreateIdentifier(LibraryName))
        {
        }

        public int Id
        {
            get { return id; }
            set { if (id != value) { id = value; Raise(_ => Id); } }
        }

        public IssueState State
        {
            get { return state; }
            set { if (state != value) { state = value; Raise(_ => State); } }
        }

        public string AssignedTo
        {
            get { return assignedTo; }
            set { if (assignedTo != value) { assignedTo = value; Raise(_ => AssignedTo); } }
        }

        public string[] Entities
        {
            get { return entities; }
            set { if (entities != value) { entities = value ?? new string[0]; Raise(_ => Entities); } }
        }

        [XmlElement(Type = typeof(Vector3XmlFormatter))]
        public Vector3 MarkupPosition
        {
            get { return markupPosition; }
            set { if (!markupPosition.Equals(value)) { markupPosition = value; Raise(_ => MarkupPosition); } }
        }

        [XmlElement(Type = typeof(Segment3XmlFormatter))]
        public Segment3[] Segments
        {
            get { return segments; }
            set { if (segments != value) { segments = value ?? new Segment3[0]; Raise(_ => Segments); } }
        }

        /// <summary>
        /// Checker-specific details (old rule generation); the concrete types live with the checkers.
        /// </summary>
        [XmlElement(Type = typeof(Tekla.XmlSerialization.XmlFormatter<IssueDetails>))]
        public IssueDetails Details
        {
            get { return details; }
            set { if (details != value) { details = value; Raise(_ => Details); } }
        }

        /// <summary>
        /// The rule this issue belongs to; set by <see cref="Primitives.Constrain.Issues"/>.
        /// </summary>
        [XmlIgnore]
        public Constrain Constrain { get; set; }
    }

    /// <summary>
    /// An issue found by the clash check between two parts.
    /// </summary>
    public class Clash : Issue
    {
        private ClashType clashType;
        private double distance;
        private Vector3 firstPoint;
        private Vector3 secondPoint;
        private string reason;

        public ClashType ClashType
        {
            get { return clashType; }
            set { if (clashType != value) { clashType = value; Raise(_ => ClashType); } }
        }

        public double Distance
        {
            get { return distance; }
            set { if (distance != value) { distance = value; Raise(_ => Distance); } }
        }

        [XmlElement(Type = typeof(Vector3XmlFormatter))]
        public Vector3 FirstPoint
        {
            get { return firstPoint; }
            set { if (!firstPoint.Equals(value)) { firstPoint = value; Raise(_ => FirstPoint); } }
        }

        [XmlElement(Type = typeof(Vector3XmlFormatter))]
        public Vector3 SecondPoint
        {
            get { return secondPoint; }
            set { if (!secondPoint.Equals(value)) { secondPoint = value; Raise(_ => SecondPoint); } }
        }

        /// <summary>
        /// The failure text of a solid or check failure.
        /// </summary>
        public string Reason
        {
            get { return reason; }
            set { if (reason != value) { reason = value; Raise(_ => Reason); } }
        }

        /// <summary>
        /// The first clashing part, the first of <see cref="Issue.Entities"/>.
        /// </summary>
        public string FirstEntity
        {
            get { return Entities.Length > 0 ? Entities[0] : null; }
        }

        /// <summary>
        /// The second clashing part, the second of <see cref="Issue.Entities"/>.
        /// </summary>
        public string SecondEntity
        {
            get { return Entities.Length > 1 ? Entities[1] : null; }
        }
    }
}
