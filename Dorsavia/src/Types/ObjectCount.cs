/*
 * Holds one integer count as a DukeBindableObject so it can be handled like the other serializable
 * types. It keeps no audit data, and its identity is a new GUID created for each instance.
 */
using System;

namespace Dorsavia.Types
{

    /// <summary>
    /// Object that reports object counts in entitlement manager.
    /// </summary>
    public class ObjectCount : DukeBindableObject
    {
        private Nullable<Guid> _dummyId;
        private int _count;

        #region Lifecycle

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ObjectCount()
        {
            // Each instance starts with its own new GUID, so two counts have different Ids unless
            // one is assigned through the setter.
            this._dummyId = Guid.NewGuid();
        }

        #endregion

        #region Interface members

        public override Nullable<Guid> Id
        {
            get
            {
                return _dummyId;
            }
            set
            {
                _dummyId = value;
            }
        }

        /// <summary>
        /// The actor and timestamp overrides ignore any value assigned to them and always return
        /// null.
        /// </summary>
        public override IDukeBindableObjectActor ModifyingActor
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public override IDukeBindableObjectActor CreatingActor
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public override Nullable<DateTime> Modified
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public override Nullable<DateTime> Created
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        #endregion
        #region Attributes

        /// <summary>
        /// Gets or sets number of objects of some type in entitlement manager server.
        /// </summary>
        public int Count
        {
            // Returns the last value set, with no range check, so negative numbers are kept as
            // given; it is zero until assigned.
            get { return _count; }
            set
            {
                _count = value;
            }
        }

        #endregion
    }
}
