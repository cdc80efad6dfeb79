/*
 * Holds one named check rule: its criteria, who last checked it and when, and the issues found.
 * Each property setter stores the new value and calls Raise only when it differs from the stored
 * one. Clone deep-copies the criteria through the Criteria setter, and Modified stamps the
 * inherited Timestamp.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Tekla.Reviewer.Primitives
{
    /// <summary>
    /// The debugger shows only the issue count, read through the Issues getter.
    /// </summary>
    [DebuggerDisplay("Issues[{Issues.Length}]")]
    public sealed class Constraint : NamedPrimitive
    {
        public static readonly string LibraryName = "constraints";

        private ConstraintCriteria _criteria;
        private string _lastCheckedBy = string.Empty;
        private DateTime _lastCheckedOn;
        private Issue[] _issues = new Issue[] { };

        /// <summary>
        /// The default identifier is built by CreateIdentifier from the "constraints" library name.
        /// </summary>
        public Constraint()
            : this(CreateIdentifier(LibraryName))
        {
        }

        public Constraint(string identifier)
            : base(identifier)
        {
        }

        /// <summary>
        /// Criteria is cloned so the copy can change its criteria without affecting this one;
        /// Issues stay shared arrays.
        /// </summary>
        public override object Clone()
        {
            var clone = (Constraint)base.Clone();
            // A null criteria stays null on the copy; assigning through the setter also calls
            // Raise on the clone.
            if (Criteria != null)
                clone.Criteria = Criteria.Clone();
            
            return clone;
        }

        public void Modified()
        {
            // Uses UTC, so code comparing timestamps must not mix in local time.
            Timestamp = DateTime.UtcNow;
        }

        /// <summary>
        /// Lets the serializer write a ClashCriteria instance under its own element name and read
        /// it back as that subtype.
        /// </summary>
        [XmlElement(Type = typeof(ClashCriteria))]
        [XmlElement(Type = typeof(ConstraintCriteria))]
        public ConstraintCriteria Criteria
        {
            get
            {
                return _criteria;
            }
            set
            {
                if (_criteria != value)
                {
                    _criteria = value;
                    Raise(_ => Criteria);
                }
            }
        }

        public string LastCheckedBy
        {
            get
            {
                return _lastCheckedBy;
            }
            set
            {
                if (_lastCheckedBy != value)
                {
                    _lastCheckedBy = value;
                    Raise(_ => LastCheckedBy);
                }
            }
        }

        public DateTime LastCheckedOn
        {
            get
            {
                return _lastCheckedOn;
            }
            set
            {
                if (_lastCheckedOn != value)
                {
                    _lastCheckedOn = value;
                    Raise(_ => LastCheckedOn);
                }
            }
        }

        [XmlArrayItem(typeof(Clash))]
        [XmlArrayItem(typeof(Issue))]
        public Issue[] Issues
        {
            get
            {
                return _issues;
            }
            set
            {
                // Comparison is by reference: editing elements in place calls no Raise, while
                // assigning a new array with equal contents does.
                if (_issues != value)
                {
                    _issues = value;
                    Raise(_ => Issues);
                }
            }
        }
    }
}
