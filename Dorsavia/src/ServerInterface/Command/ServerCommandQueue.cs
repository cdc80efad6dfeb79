using System.Collections.Generic;
using Dorsavia.Commands;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// Singleton queue for commands sent to the server.
    /// </summary>
    public class ServerCommandQueue
    {
        /// <summary>
        /// The nested static holder creates the instance on first access, and the runtime
        /// initializes it only once.
        /// </summary>
        private class SingletonHolder
        {
            internal static readonly ServerCommandQueue Instance;

            static SingletonHolder()
            {
                Instance = new ServerCommandQueue();
            }
        }

        private readonly ServerCommandQueueProcessor _queueProcessor;

        /// <summary>
        /// Callers that read it through Queue should lock this instance, because QueueCommand does.
        /// </summary>
        private readonly LinkedList<Commands.Command> _commandQueue = new LinkedList<Commands.Command>();

        private ServerCommandQueue()
        {
            _queueProcessor = new ServerCommandQueueProcessor(this);
        }

        /// <summary>
        /// Gets singleton ServerCommandQueue instance.
        /// </summary>
        public static ServerCommandQueue Instance
        {
            get
            {
                return SingletonHolder.Instance;
            }
        }

        /// <summary>
        /// Exposes the live list, not a copy.
        /// </summary>
        public LinkedList<Commands.Command> Queue
        {
            get
            {
                return _commandQueue;
            }
        }

        /// <summary>
        /// Queues a command and triggers processing of the queue.
        /// </summary>
        /// <param name="command">The command to queue.</param>
        public void QueueCommand(Commands.Command command)
        {
            // Locks only for the append; Process is called after the lock is released, so the
            // processor can take the lock itself.
            lock (this)
            {
                _commandQueue.AddLast(command);
            }
            _queueProcessor.Process();
        }
    }
}
