/*
 * Base of serializable commands, each stamped with a fresh random Guid unless the caller passes
 * one. ToString shows the concrete type name followed by that id.
 */
using System;
using Dorsavia.Types;

namespace Dorsavia.Commands
{
    /// <summary>
    /// Base of the commands sent to the server; every command carries its own identifier.
    /// </summary>
    [SerializableClass]
    public abstract class Command : IDukeSerializableObject
    {
        /// <summary>
        /// Neither field has [SerializableField], so DukeXmlSerializer writes the id only as an
        /// attribute, reached through Id, and never writes the parent.
        /// </summary>
        private Guid? _commandId;
        private IDukeSerializableObject _parent;

        protected Command() : this(Guid.NewGuid())
        {
        }

        protected Command(Guid commandId)
        {
            _commandId = commandId;
        }

        public Guid? Id
        {
            get { return _commandId; }
            set { _commandId = value; }
        }

        public IDukeSerializableObject ParentObject
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public override string ToString()
        {
            return GetType().Name + " " + _commandId;
        }
    }
}
