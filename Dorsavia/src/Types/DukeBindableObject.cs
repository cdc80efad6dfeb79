/*
 * Abstract base for serializable objects that carry an identity, creating and modifying actors,
 * timestamps and one parent link. Subclasses supply the identity and audit members, while the
 * parent link is kept here and exposed through two properties.
 */
using System;

namespace Dorsavia.Types
{

    /// <summary>
    /// A base class for serializable objects with an identity and a parent relation.
    /// </summary>
    public abstract class DukeBindableObject : IDukeSerializableObject
    {

        #region attributes

        /// <summary>
        /// Backing store for both ParentObject and Parent, so setting either one changes what the
        /// other returns.
        /// </summary>
        private DukeBindableObject _parent;

        #endregion

        #region interface attributes

        public abstract System.Nullable<System.Guid> Id { get; set; }

        #endregion

        #region interface relations

        public abstract IDukeBindableObjectActor ModifyingActor { get; set; }
        public abstract IDukeBindableObjectActor CreatingActor { get; set; }

        #endregion


        #region Attributes

        public abstract System.Nullable<DateTime> Modified { get; set; }
        public abstract System.Nullable<DateTime> Created { get; set; }

        #endregion

        #region Relations

        public IDukeSerializableObject ParentObject
        {
            get { return this._parent; }
            set
            {
                // A value that is not a DukeBindableObject, or a null value, is stored as null, so
                // both getters then return null.
                this._parent = value as DukeBindableObject;
            }
        }

        public DukeBindableObject Parent
        {
            get { return _parent; }
            set
            {
                this._parent = value;
            }
        }

        #endregion

        #region IDukeSerializable

        /// <summary>
        /// The category id is always null, and any value assigned to it is discarded.
        /// </summary>
        public System.Nullable<Guid> ObjectCategoryId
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
    }


}
