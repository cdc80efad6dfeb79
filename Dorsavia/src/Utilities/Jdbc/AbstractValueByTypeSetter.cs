using System;

using Dorsavia.Types;

namespace Dorsavia.Utilities.Jdbc
{
    /// <summary>
    /// Class AbstractValueByTypeSetter
    /// </summary>
    /// ----------------------------------------------------------------------------------
    public abstract class AbstractValueByTypeSetter<T> : IDukeSerializableObject
    {
        /// <summary>
        /// Not marked as a serializable field. The reflective clone copies Id explicitly instead.
        /// </summary>
        private Guid? _id;

        /// <summary>
        /// Not copied by CloneTypeSetter in the shown subclasses, so clones start without a parent.
        /// </summary>
        private IDukeSerializableObject _parent;

        /// <summary>
        /// Constructs a new instance of AbstractValueByTypeSetter.
        /// </summary>
        protected AbstractValueByTypeSetter()
        { 
        }

        /// <summary>
        /// Returns an instance of this class that contains the same value as this typeSetter.
        /// </summary>
        /// <returns>The cloned type setter.</returns>
        public abstract AbstractValueByTypeSetter<T> CloneTypeSetter();

        /// <summary>
        /// Sets the value for this type setter.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public abstract void SetObject (T value);

        /// <summary>
        /// The identifier of the object.
        /// </summary>
        public Guid? Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Parent object of this object.
        /// </summary>
        public IDukeSerializableObject ParentObject
        {
            get { return _parent; }
            set { _parent = value; }
        }
    }

}
