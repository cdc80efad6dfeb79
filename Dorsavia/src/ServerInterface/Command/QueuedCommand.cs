/*
 * Wraps one command with retry bookkeeping so it can be serialized while it waits to be sent: the
 * command, the UTC times of the first and latest attempt, and an attempt count. Every constructor
 * ends in the (id, command) overload. That overload stamps both times from a single
 * DateTime.UtcNow reading and sets the count to zero. The command is held in a list so it
 * serializes as a one-to-one relation. The Command property hides that list by reading its first
 * element and by replacing its contents on set.
 */
using System;
using Dorsavia.Commands;
using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
    [SerializableClass]
    public class QueuedCommand : IDukeSerializableObject
    {
        /// <summary>
        /// The id and parent carry no SerializableField attribute, unlike the attempt fields; the
        /// parameterless constructor still gives the id a fresh Guid.
        /// </summary>
        private Guid? _id;
        private IDukeSerializableObject _parent;

        [SerializableField("firstAttempt")]
        private DateTime? _firstAttempt;

        [SerializableField("latestAttempt")]
        private DateTime? _latestAttempt;

        [SerializableField("numAttempts")]
        private int? _numAttempts;

        /// <summary>
        /// Passes a null command, so the list stays empty and Command returns null, while a new
        /// Guid and the attempt stamps are still set.
        /// </summary>
        public QueuedCommand()
            : this((Commands.Command)null)
        {
        }

        public QueuedCommand(Commands.Command command)
            : this(Guid.NewGuid(), command)
        {
        }

        [SerializableField("command", SerializableFieldRelation.OneToOne)]
        private System.Collections.Generic.IList<Commands.Command> _command = new System.Collections.Generic.List<Commands.Command>();

        public QueuedCommand(Guid? id, Commands.Command command)
        {
            // The id is stored as given, so passing null here leaves Id null.
            _id = id;
            if (command != null)
            {
                _command.Add(command);
            }
            // Both stamps come from one clock reading, so a new entry has FirstAttempt equal to
            // LatestAttempt and NumAttempts of 0.
            _firstAttempt = DateTime.UtcNow;
            _latestAttempt = _firstAttempt;
            _numAttempts = 0;
        }

        public Guid? Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public IDukeSerializableObject ParentObject
        {
            get
            {
                return _parent;
            }
            set
            {
                _parent = value;
            }
        }

        public Commands.Command Command
        {
            get
            {
                Commands.Command command = null;
                // Returns null when the list is null or empty, and only ever the first element
                // otherwise.
                if (_command != null && _command.Count > 0)
                {
                    command = _command[0];
                }

                return command;
            }
            set
            {
                // Recreates the list if it was set to null, so the setter does not throw.
                if (_command == null)
                {
                    _command = new System.Collections.Generic.List<Commands.Command>();
                }
                // Clearing first keeps a single command in the list; assigning null leaves it
                // empty, so the getter then returns null.
                _command.Clear();
                if (value != null)
                {
                    _command.Add(value);
                }
            }
        }

        public DateTime? FirstAttempt
        {
            get
            {
                return _firstAttempt;
            }
            set
            {
                _firstAttempt = value;
            }
        }

        public DateTime? LatestAttempt
        {
            get
            {
                return _latestAttempt;
            }
            set
            {
                _latestAttempt = value;
            }
        }

        public int? NumAttempts
        {
            get
            {
                return _numAttempts;
            }
            set
            {
                _numAttempts = value;
            }
        }
    }
}
