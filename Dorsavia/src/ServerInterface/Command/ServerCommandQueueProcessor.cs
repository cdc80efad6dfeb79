using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;
using Dorsavia.Diagnostics;
using Dorsavia.Commands;
using Dorsavia.Utilities;

namespace Dorsavia.ServerInterface.Command
{
    using Command = Dorsavia.Commands.Command;

    /// <summary>
    /// Processes commands pending to be sent to server: for example commands that could not be sent to server due to
    /// connectivity issues.
    /// </summary>
    internal class ServerCommandQueueProcessor
    {
        /// <summary>
        /// Default value to use for <see cref="_serverCommandQueueRetryMinIntervalSeconds"/> when the application
        /// settings do not specify it.
        /// </summary>
        private const int _defaultServerCommandQueueRetryMinIntervalSeconds = 300;

        /// <summary>
        /// Reference to the command queue from where queued commands are taken.
        /// </summary>
        private readonly ServerCommandQueue _queue;
        /// <summary>
        /// The minimum time in seconds to wait after processing queued commands resulted an exception using
        /// basic settings, before trying to re-process the queue. Initialized on-demand.
        /// </summary>
        private int? _serverCommandQueueRetryMinIntervalSeconds;

        /// <summary>
        /// If there is an active thread to process the queue, this is a reference to that thread. Null, if there is not
        /// an active thread.
        /// </summary>
        private Thread _processorThread;
        /// <summary>
        /// Timestamp of the latest unsuccessful attempt to process queued commands, or null if the queue has not yet
        /// been processed. Used to determine if retry to process queued commands is allowed.
        /// </summary>
        private DateTime? _latestUnsuccessfulAttempt = null;

        /// <summary>
        /// Creates a new server command queue processor and associates the processor with the given queue.
        /// <param name="queue">The queue that the processor operates on.</param>
        /// </summary>
        public ServerCommandQueueProcessor(ServerCommandQueue queue)
        {
            _queue = queue;
        }

        /// <summary>
        /// Starts processing the queue, if not already in process. This method never blocks the calling thread.
        /// Processing occurs in a separate thread that shuts itself down when all queued commands have been processed,
        /// or if an exception occurs during processing.
        /// </summary>
        public void Process()
        {
            // there is no active processing thread => start processing
            lock (this)
            {
                if (_processorThread == null)
                {
                    _processorThread = new Thread(ProcessQueue);
                    _processorThread.Start();
                }
            }
        }

        /// <summary>
        /// Gets the company name from the executing code, using the AssemblyCompanyAttribute of the executing
        /// assembly. The company name can be defined for an assembly using the command
        /// <example>
        /// [assembly: AssemblyCompany("Example Company Ltd")]
        /// </example>
        /// </summary>
        /// <returns>Value of the AssemblyCompanyAttribute, or null if the attribute is not defined.</returns>
        private static String GetApplicationCompany()
        {
            String retval = null;
            Object value = ReflectionUtilities.GetEntryAssemblyAttribute(typeof(AssemblyCompanyAttribute));
            retval = (value != null) ? ((AssemblyCompanyAttribute)value).Company : null;
            return retval;
        }

        /// <summary>
        /// Gets the product name from the executing code, using the AssemblyProductAttribute of the executing
        /// assembly. The product name can be defined for an assembly using the command
        /// <example>
        /// [assembly: AssemblyProduct("Example product")]
        /// </example>
        /// </summary>
        /// <returns>Value of the AssemblyProductAttribute, or null if the attribute is not defined.</returns>
        private static String GetApplicationProductName()
        {
            String retval = null;
            Object value = ReflectionUtilities.GetEntryAssemblyAttribute(typeof(AssemblyProductAttribute));
            retval = (value != null) ? ((AssemblyProductAttribute)value).Product : null;
            return retval;
        }

        /// <summary>
        /// Processes the command queue: first, reads commands from disk, then commands from runtime queue. If there
        /// are commands on disk, re-writes commands that are not yet to be performed on disk, and adds new commands
        /// found on runtime queue to the queue on disk. If there are no commands on disk, sends commands to the
        /// server, and if underlying connectivity issues prevent that, writes commands to disk.
        /// </summary>
        private void ProcessQueue()
        {
            // infinite loop: exit from here when prosessing queue has been done
            Boolean keepRunning = true;
            while (keepRunning)
            {
                try
                {
                    Logger.Instance.AddEntry(new LogEntry(
                        EventType.Info,
                        5,
                        "ServerCommandQueueProcessor starting to process queue"
                    ));

                    // Process queue from disk: read commands from disk first, then from the runtime queue
                    Boolean readFromDisk = ProcessQueueFromDisk();

                    // if we are allowed to retry sending queued commands: if there is a saved timestamp in 
                    // the last unsuccessful attempt, reject retry if it is too soon (some times till next retry)
                    // since the last unsuccessful attempt
                    Boolean retrySendingToServer = (readFromDisk) &&
                        ((_latestUnsuccessfulAttempt == null) ||
                        RetrySendingToServer()
                    );

                    // Commands are moved to a local list under the lock and sent outside it.
                    // Callers that enqueue while a send is in progress wait only for the copy,
                    // never for the network.
                    LinkedList<Command> commandQueue = new LinkedList<Command>();
                    lock (_queue)
                    {
                        foreach (Command command in _queue.Queue)
                        {
                            commandQueue.AddLast(command);
                        }
                        _queue.Queue.Clear();
                    }

                    if ((retrySendingToServer) && (commandQueue.Count > 0))
                    {
                        // Process commands from this runtime queue: send to server
                        ProcessQueue(commandQueue);
                    }
                    else
                    {
                        if (commandQueue.Count > 0)
                        {
                            // write queue to file
                            WriteQueueToFile(commandQueue);
                        }

                        // exit from infinite loop
                        lock (this)
                        {
                            lock (_queue)
                            {
                                if (_queue.Queue.Count == 0)
                                {
                                    // Clearing the reference under lock(this) lets the next
                                    // Process() call start a new thread. The only other place
                                    // the thread gives up ownership is the catch block below.
                                    _processorThread = null;
                                    keepRunning = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // An exception here ends the thread; the next Process() call starts a new one. The
                    // timestamp makes the next pass skip sending until the retry interval has
                    // passed, so those passes write to disk instead of calling the server.
                    _latestUnsuccessfulAttempt = DateTime.UtcNow;
                    lock (this)
                    {
                        _processorThread = null;
                        keepRunning = false;
                    }

                    Logger.Instance.AddEntry(new LogEntry(
                        EventType.Error,
                        3,
                        "ServerCommandQueueProcessor failed to process commands",
                        e
                    ));
                }
            }
        }

        /// <summary>
        /// Checks for commands pending sending to server from disk file. Sends any commands from the file (in the
        /// same order as they had been saved to the queue on disk) to server. Any commands that could not be sent
        /// are written to the new queue on disk.
        /// </summary>
        private Boolean ProcessQueueFromDisk()
        {
            Boolean retval = true;

            // if we are allowed to retry sending queued commands: if there is a saved timestamp in 
            // the last unsuccessful attempt, reject retry if it is too soon (some times till next retry)
            // since the last unsuccessful attempt
            if ((_latestUnsuccessfulAttempt == null) || RetrySendingToServer())
            {
                String queueFilePath = GetQueueFilePath();
                if (System.IO.File.Exists(queueFilePath))
                {
                    Logger.Instance.AddEntry(new LogEntry(
                        EventType.Info,
                        5,
                        "ServerCommandQueueProcessor process queue from file " + queueFilePath
                    ));

                    // read queue from file
                    IList<QueuedCommand> queuedCommands = new List<QueuedCommand>();
                    try
                    {
                        retval = ProcessQueueFromDisk(queueFilePath, queuedCommands);
                    }
                    catch (Exception e)
                    {
                        // An unreadable or undeserializable file counts as processed. The file is
                        // still deleted below, so its commands are dropped and a corrupt file does
                        // not block the queue forever.
                        retval = true;

                        Logger.Instance.AddEntry(new LogEntry(
                            EventType.Error,
                            3,
                            "ServerCommandQueueProcessor failed to process queue file",
                            e
                        ));
                    }

                    // clear file: either if successful, or if something went wrong: processing is restartet on next
                    // sending queued command
                    try
                    {
                        System.IO.File.Delete(queueFilePath);
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.AddEntry(new LogEntry(
                            EventType.Error,
                            3,
                            "ServerCommandQueueProcessor failed to clear queue file",
                            e
                        ));
                    }

                    // re-write the commands that were not yet to be sent successfully (if any commands are queued) to file
                    if (queuedCommands.Count > 0)
                    {
                        WriteQueueToFile(queuedCommands);
                    }

                    // The result is true only when every command in the file was sent. For
                    // example, 5 commands with the 3rd failing leave 3 rewritten, and the result
                    // is false.
                    retval = queuedCommands.Count == 0;
                }  // disk queue exists
            }
            else
            {
                retval = false;
            }

            return retval;
        }
        
        /// <summary>
        /// Reads queued commands from disk file. Sends any commands from the file (in the same order as they had been
        /// saved to the queue on disk) to server.
        /// </summary>
        /// <param name="queueFilePath">The file path of the file that contains the queued commands.</param>
        /// <param name="tryAgainLaterCommands">List where queued commands that could not be successfully processed is
        /// saved - these are meant to be sent to the top of the current queue on disk,
        /// because they are supposed to be sent in the same order they had been sent, if multiple commands are
        /// queued. May be null if the unsuccessfully processed commands are not saved. If null, processing of the
        /// queue file on disk stops at the first queued command that could not be successfully processed.</param>
        /// <returns>True if the file was processed, false if there were commands that could not be processed.</returns>
        private Boolean ProcessQueueFromDisk(String queueFilePath, IList<QueuedCommand> tryAgainLaterCommands)
        {
            Boolean retval = true;
            System.IO.StreamReader reader = null;
            try
            {
                reader = System.IO.File.OpenText(queueFilePath);
                retval = ProcessQueueFromDisk(reader, tryAgainLaterCommands);
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.AddEntry(new LogEntry(
                            EventType.Error,
                            4,
                            "ServerCommandQueueProcessor failed to close command queue file",
                            e
                        ));
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Reads queued commands from a reader stream. Sends any commands from the stream (in the same order as they
        /// had been saved to the stream) to server.
        /// </summary>
        /// <param name="queueFileReader">Reader of the file that contains the queued commands.</param>
        /// <param name="tryAgainLaterCommands">List where queued commands that could not be successfully processed
        /// are saved - these are meant to be sent to the top of the current queue on disk,
        /// because they are supposed to be sent in the same order they had been sent, if multiple commands are
        /// queued. May be null if the unsuccessfully processed commands are not saved. If null, processing of the
        /// queue file on disk stops at the first queued command that could not be successfully processed.</param>
        /// <exception cref="Exception">If reading or deserializing the queued commands fails.</exception>
        /// <returns>True if the queue was processed, false if there were commands that could not be processed.</returns>
        private Boolean ProcessQueueFromDisk(System.IO.StreamReader queueFileReader,
            IList<QueuedCommand> tryAgainLaterCommands)
        {
            Boolean retval = true;
            // The file is a sequence of serialized objects with no root element, because each
            // write appends them. This reader is given the element name QueuedCommandList,
            // presumably so the content can be read as one list.
            Dorsavia.IO.XmlEnclosingTextReader reader = new Dorsavia.IO.XmlEnclosingTextReader(queueFileReader, "QueuedCommandList", true);
            IList<Dorsavia.Types.IDukeSerializableObject> queuedCommandList =
                new Dorsavia.Patterns.DukeXmlSerializer().DeserializeList(reader);
            retval = ProcessQueuedCommands(queuedCommandList, tryAgainLaterCommands);

            return retval;
        }

        /// <summary>
        /// Processes the given list of queued commands by sending them to server: if the execution succeeds,
        /// the queued command is ignored, otherwise it is added to the <paramref name="tryAgainLaterCommands"/> list
        /// (if non-null: if null, processing is stooped on the first command that cancot be successfully performed).
        /// </summary>
        /// <param name="queuedCommandList">List of queued commands to process.</param>
        /// <param name="tryAgainLaterCommands">List where queued commands that could not be successfully processed are saved - these
        /// are meant to be sent to the top of the current queue on disk,
        /// because they are supposed to be sent in the same order they had been sent, if multiple commands are
        /// queued. May be null if the unsuccessfully processed commands are not saved. If null, processing of the
        /// queue file on disk stops at the first queued command that could not be successfully processed.</param>
        /// <returns>True if the queue was processed, false if there were commands that could not be processed.</returns>
        private Boolean ProcessQueuedCommands(IList<Dorsavia.Types.IDukeSerializableObject> queuedCommandList,
            IList<QueuedCommand> tryAgainLaterCommands)
        {
            Boolean retval = true;

            Logger.Instance.AddEntry(new LogEntry(
                EventType.Info,
                5,
                "ServerCommandQueueProcessor processing " +
                ((queuedCommandList != null) ? queuedCommandList.Count : 0) + " commands from queue file"
            ));

            if (queuedCommandList != null)
            {
                for (int i = 0; i < queuedCommandList.Count; i++)
                {
                    QueuedCommand queuedCommand = queuedCommandList[i] as QueuedCommand;
                    if (queuedCommand != null)
                    {
                        Boolean success = ProcessQueuedCommand(queuedCommand);

                        // Once false, the result stays false. This is the same as retval &&
                        // success.
                        retval = (!retval) ? retval : retval && success;
                        if (!success)
                        {
                            if (tryAgainLaterCommands == null)
                            {
                                // If we cannot process commands later, clearly the first one that could not be processed
                                // should be the new first entry on the queue from disk
                                break;
                            }

                            // add this and all that follow: for them we do not even know if they are to be
                            // processed or not, just add them all..
                            for (int j = i; j < queuedCommandList.Count; j++)
                            {
                                QueuedCommand command = queuedCommandList[j] as QueuedCommand;
                                if (command != null)
                                {
                                    tryAgainLaterCommands.Add(command);
                                }
                            }

                            break;
                        }
                    }
                }

            }

            return retval;
        }

        /// <summary>
        /// Processes the given queued command by sending processing it by sending it to server.
        /// </summary>
        /// <param name="queuedCommand">Processes the queued command.</param>
        /// <returns>True if the command was successfully sent to the server, false if it could not be sent.</returns>
        private Boolean ProcessQueuedCommand(QueuedCommand queuedCommand)
        {
            Boolean retval = true;
            try
            {
                Command command = queuedCommand.Command;
                // A queued entry with no command counts as sent, so it is dropped from the queue.
                if (command != null)
                {
                    Dorsavia.Patterns.Response response = new ServerCommands().ExecuteCommand(command);
                    if (!response.IsRequestSuccessful())
                    {
                        retval = false;
                        Logger.Instance.AddEntry(new LogEntry(
                            EventType.Info,
                            4,
                            "ServerCommandQueueProcessor failed to send queued command, retrying later")
                        );
                    }
                    else
                    {
                        Logger.Instance.AddEntry(new LogEntry(
                            EventType.Info,
                            4,
                            "ServerCommandQueueProcessor sent a queued command, result code: " +
                                response.OperationResult.ResultCode
                        ));
                    }
                }
            }
            catch (Exception e)
            {
                retval = false;

                Logger.Instance.AddEntry(new LogEntry(
                    EventType.Error,
                    4,
                    "ServerCommandQueueProcessor failed to send command",
                    e
                ));
            }
            return retval;
        }

        /// <summary>
        /// Returns true if the queue is allowed to be processed again, false if not. Re-processing the queue may be
        /// rejected too soon (short interval) since the last unsuccessful attempt, for example if connectivity to
        /// server has been lost.
        /// </summary>
        /// <returns>True if the queue is allowed to be processed again, false if not.</returns>
        private Boolean RetrySendingToServer()
        {
            Boolean retval = true;
            int retryMinInterval = GetRetryMinIntervalSeconds();

            // if we are allowed to retry sending queued commands: if there is a saved timestamp in 
            // the last unsuccessful attempt, reject retry if it is too soon (some times till next retry)
            // since the last unsuccessful attempt
            if (_latestUnsuccessfulAttempt != null)
            {
                // With the default of 300 seconds, a failure at 12:00:00 UTC blocks retries until
                // 12:05:00 UTC.
                if ((DateTime.UtcNow - _latestUnsuccessfulAttempt.Value).TotalSeconds < retryMinInterval)
                {
                    retval = false;
                }
            }

            return retval;
        }

        /// <summary>
        /// Returns the minimum time (seconds) to wait after processing queued commands resulted an exception before
        /// trying to re-process the queue.
        /// </summary>
        private int GetRetryMinIntervalSeconds()
        {
            // The value is read from settings once and cached for the lifetime of this object. A
            // non-numeric setting makes Int32.Parse throw on every call until it is fixed, since
            // nothing is cached in that case.
            if (_serverCommandQueueRetryMinIntervalSeconds == null)
            {
                String settingValue = ConfigurationUtilities.GetApplicationSettingString("ServerCommandQueueRetryMinIntervalSeconds");
                if (!String.IsNullOrEmpty(settingValue))
                {
                    _serverCommandQueueRetryMinIntervalSeconds = Int32.Parse(settingValue);
                }
            }
            if (_serverCommandQueueRetryMinIntervalSeconds == null)
            {
                _serverCommandQueueRetryMinIntervalSeconds = _defaultServerCommandQueueRetryMinIntervalSeconds;
            }
            return _serverCommandQueueRetryMinIntervalSeconds.Value;
        }


        /// <summary>
        /// Reads commands from the queue, one by one, and sends each command to server. Not sent commands are
        /// written to queue on disk.
        /// </summary>
        /// <param name="commandQueue">List of commands that are pending to be sent to server.</param>
        private void ProcessQueue(LinkedList<Command> commandQueue)
        {
            Logger.Instance.AddEntry(new LogEntry(
                EventType.Info,
                5,
                "ServerCommandQueueProcessor processing " + commandQueue.Count + " commands from runtime queue"
            ));

            while (commandQueue.Count > 0)
            {
                // The head is removed only after it has been sent successfully. On failure, the
                // unsent head and everything after it are written to the file in their original
                // order.
                Command command = commandQueue.First.Value;
                Boolean processed = ProcessCommand(command);

                if (processed)
                {
                    // delete from the queue
                    commandQueue.RemoveFirst();
                }
                else
                {
                    // save to the queue file 
                    WriteQueueToFile(commandQueue);
                    // Setting this timestamp keeps the next loop pass from calling the server
                    // again right away. The loop then exits once the runtime queue is empty.
                    _latestUnsuccessfulAttempt = DateTime.UtcNow;
                    return;
                }
            }
        }

        /// <summary>
        /// Writes the given command queue to queue on disk.
        /// </summary>
        /// <param name="commandQueue">Commands to write to disk.</param>
        private void WriteQueueToFile(IList<QueuedCommand> commandQueue)
        {
            Logger.Instance.AddEntry(new LogEntry(
                EventType.Info,
                5,
                "ServerCommandQueueProcessor writing " +
                ((commandQueue != null) ? commandQueue.Count : 0) + " queued commands back to queue file"
            ));
            // Errors are logged and swallowed, so the commands being written are lost if the file
            // cannot be written.
            try
            {
                String queueDirectoryPath = ConstructQueueDirectoryPath();
                if (!System.IO.Directory.Exists(queueDirectoryPath))
                {
                    System.IO.Directory.CreateDirectory(queueDirectoryPath);
                }

                String queueFilePath = GetQueueFilePath(queueDirectoryPath);
                WriteQueueToFile(commandQueue, queueFilePath);
            }
            catch (Exception e)
            {
                Logger.Instance.AddEntry(new LogEntry(
                    EventType.Error,
                    3,
                    "ServerCommandQueueProcessor failed to queue commands to file",
                    e
                ));
            }
        }

        /// <summary>
        /// Writes the given command queue to queue on disk.
        /// </summary>
        /// <param name="commandQueue">Commands to write to disk.</param>
        private void WriteQueueToFile(LinkedList<Command> commandQueue)
        {
            Logger.Instance.AddEntry(new LogEntry(
                EventType.Info,
                5,
                "ServerCommandQueueProcessor writing " +
                ((commandQueue != null) ? commandQueue.Count : 0) + " commands to queue file"
            ));
            try
            {
                String queueDirectoryPath = ConstructQueueDirectoryPath();
                if (!System.IO.Directory.Exists(queueDirectoryPath))
                {
                    System.IO.Directory.CreateDirectory(queueDirectoryPath);
                }

                String queueFilePath = GetQueueFilePath(queueDirectoryPath);
                WriteQueueToFile(commandQueue, queueFilePath);
            }
            catch (Exception e)
            {
                Logger.Instance.AddEntry(new LogEntry(
                    EventType.Error,
                    3,
                    "ServerCommandQueueProcessor failed to queue commands to file",
                    e
                ));
            }
        }

        /// <summary>
        /// Writes the given command queue to queue on disk using the given file path.
        /// </summary>
        /// <param name="commandQueue">Commands to write to disk.</param>
        /// <param name="queueFilePath">File path to use when writing commands to disk.</param>
        private void WriteQueueToFile(IList<QueuedCommand> commandQueue, String queueFilePath)
        {
            System.IO.FileStream fileStream = null;
            System.IO.StreamWriter fileWriter = null;
            try
            {
                // A new file is written as UTF-8. An existing file is appended to, so older queued
                // commands stay in front of these.
                if (!System.IO.File.Exists(queueFilePath))
                {
                    fileStream = System.IO.File.Create(queueFilePath);
                }

                if (fileStream != null)
                {
                    fileWriter = new System.IO.StreamWriter(fileStream, Encoding.UTF8);
                }
                else
                {
                    fileWriter = System.IO.File.AppendText(queueFilePath);
                }
                WriteQueueToFile(commandQueue, fileWriter);
            }
            finally 
            {
                if (fileWriter != null)
                {
                    try
                    {
                        fileWriter.Close();
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.AddEntry(new LogEntry(
                            EventType.Error,
                            4,
                            "ServerCommandQueueProcessor failed to close command queue file",
                            e
                        ));
                    }
                }
                if (fileStream != null)
                {
                    try
                    {
                        fileStream.Close();
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.AddEntry(new LogEntry(
                            EventType.Error,
                            4,
                            "ServerCommandQueueProcessor failed to close command queue file",
                            e
                        ));
                    }
                }
            }
        }

        /// <summary>
        /// Writes the given command queue to queue on disk using the given file path.
        /// </summary>
        /// <param name="commandQueue">Commands to write to disk.</param>
        /// <param name="queueFilePath">File path to use when writing commands to disk.</param>
        private void WriteQueueToFile(LinkedList<Command> commandQueue, String queueFilePath)
        {
            System.IO.FileStream fileStream = null;
            System.IO.StreamWriter fileWriter = null;
            try
            {
                if (!System.IO.File.Exists(queueFilePath))
                {
                    fileStream = System.IO.File.Create(queueFilePath);
                }

                if (fileStream != null)
                {
                    fileWriter = new System.IO.StreamWriter(fileStream, Encoding.UTF8);
                }
                else
                {
                    fileWriter = System.IO.File.AppendText(queueFilePath);
                }
                WriteQueueToFile(commandQueue, fileWriter);
            }
            finally 
            {
                if (fileWriter != null)
                {
                    try
                    {
                        fileWriter.Close();
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.AddEntry(new LogEntry(
                            EventType.Error,
                            4,
                            "ServerCommandQueueProcessor failed to close command queue file",
                            e
                        ));
                    }
                }
                if (fileStream != null)
                {
                    try
                    {
                        fileStream.Close();
                    }
                    catch (Exception e)
                    {
                        Logger.Instance.AddEntry(new LogEntry(
                            EventType.Error,
                            4,
                            "ServerCommandQueueProcessor failed to close command queue file",
                            e
                        ));
                    }
                }
            }
        }

        /// <summary>
        /// Writes the given queue of commands to the given file writer, using QueuedCommand as the data model.
        /// </summary>
        /// <param name="commandQueue">Commands to write to queue file.</param>
        /// <param name="fileWriter">File writer that must be open to write.</param>
        private void WriteQueueToFile(IList<QueuedCommand> commandQueue, System.IO.StreamWriter fileWriter)
        {
            foreach (QueuedCommand command in commandQueue)
            {
                new Dorsavia.Patterns.DukeXmlSerializer().Serialize(command, fileWriter);
            }
        }

        /// <summary>
        /// Writes the given queue of commands to the given file writer, using QueuedCommand as the data model.
        /// </summary>
        /// <param name="commandQueue">Commands to write to queue file.</param>
        /// <param name="fileWriter">File writer that must be open to write.</param>
        private void WriteQueueToFile(LinkedList<Command> commandQueue, System.IO.StreamWriter fileWriter)
        {
            // This drains the passed list as it writes. After the call, the caller's list is
            // empty, even if serialization stopped partway.
            while (commandQueue.Count > 0)
            {
                Command command = commandQueue.First.Value;
                commandQueue.RemoveFirst();
                QueuedCommand queued = new QueuedCommand(command);
                new Dorsavia.Patterns.DukeXmlSerializer().Serialize(queued, fileWriter);
            }
        }

        /// <summary>
        /// Returns the file path for the command queue.
        /// </summary>
        /// <returns>File path for the command queue.</returns>
        private String GetQueueFilePath()
        {
            return GetQueueFilePath(ConstructQueueDirectoryPath());
        }

        /// <summary>
        /// Returns the file path for the command queue that is inside the given queue directory path.
        /// </summary>
        /// <param name="queueDirectoryPath">Queue directory path to use.</param>
        /// <returns>File path for the command queue further qualified by the given queue directory path.</returns>
        private String GetQueueFilePath(String queueDirectoryPath)
        {
            // The directory path always ends with a separator, so plain concatenation is enough
            // here.
            return queueDirectoryPath + "PendingCommands.xml";
        }

        /// <summary>
        /// Constructs the path of the directory that holds the command queue file.
        /// </summary>
        /// <returns>Directory path, ending with a directory separator.</returns>
        private String ConstructQueueDirectoryPath()
        {
            StringBuilder retval = new StringBuilder();

            // Falls back to the roaming folder when the local application data folder is not
            // available.
            String rootDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (String.IsNullOrEmpty(rootDirectoryPath))
            {
                rootDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }

            retval.Append(rootDirectoryPath);
            if (!(
                rootDirectoryPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ||
                rootDirectoryPath.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString())
            ))
            {
                retval.Append(System.IO.Path.DirectorySeparatorChar);
            }

            // A configured directory is treated as relative to the application data root. One
            // leading separator is stripped so that Append does not produce a doubled separator.
            String directoryPathFromSettings =
                ConfigurationUtilities.GetApplicationSettingString("ApplicationDataDirectoryForServerCommandQueue");
            if (String.IsNullOrEmpty(directoryPathFromSettings))
            {
                // first complete path portion with company name and product name
                String applicationCompany = GetApplicationCompany();
                String applicationProductName = GetApplicationProductName();
                // Gives Company\Product\, Company\ or Product\, depending on which attributes the
                // entry assembly defines.
                if ((!String.IsNullOrEmpty(applicationCompany)) || (!String.IsNullOrEmpty(applicationProductName)))
                {
                    if (!String.IsNullOrEmpty(applicationCompany))
                    {
                        retval.Append(applicationCompany);
                        if (!String.IsNullOrEmpty(applicationProductName))
                        {
                            retval.Append(System.IO.Path.DirectorySeparatorChar);
                        }
                    }
                    if (!String.IsNullOrEmpty(applicationProductName))
                    {
                        retval.Append(applicationProductName);
                    }
                    retval.Append(System.IO.Path.DirectorySeparatorChar);
                }
                else
                {
                    // use assembly file name as the company name directory
                    Assembly executingAssembly = Assembly.GetEntryAssembly();
                    // This depends on Assembly.GetEntryAssembly() returning an assembly. If it
                    // returns null, this line throws a NullReferenceException.
                    String assemblyFile = System.IO.Path.GetFileNameWithoutExtension(executingAssembly.Location);
                    if (!String.IsNullOrEmpty(assemblyFile))
                    {
                        retval.Append(assemblyFile);
                        retval.Append(System.IO.Path.DirectorySeparatorChar);
                    }
                }
            }
            else
            {
                if (!(
                    directoryPathFromSettings.StartsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ||
                    directoryPathFromSettings.StartsWith(System.IO.Path.AltDirectorySeparatorChar.ToString())
                ))
                {
                    retval.Append(directoryPathFromSettings);
                }
                else
                {
                    // Only one leading separator is removed. For example, "\\Queue" becomes
                    // "\Queue".
                    retval.Append(directoryPathFromSettings.Substring(1));
                }
                if (!(
                    directoryPathFromSettings.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ||
                    directoryPathFromSettings.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString())
                ))
                {
                    retval.Append(System.IO.Path.DirectorySeparatorChar);
                }
            }
            
            return retval.ToString();
        }

        /// <summary>
        /// Sends the given command to server.
        /// </summary>
        /// <param name="command">Command to send.</param>
        /// <returns>True if the command was successfully processed, false otherwise.</returns>
        private Boolean ProcessCommand(Command command)
        {
            Boolean retval = false;
            try
            {
                Dorsavia.Patterns.Response commandResponse = new ServerCommands().ExecuteCommand(command);
                if (commandResponse.IsRequestSuccessful())
                {
                    retval = true;
                    Logger.Instance.AddEntry(new LogEntry(
                        EventType.Info,
                        4,
                        "ServerCommandQueueProcessor sent a command, result code: " +
                            commandResponse.OperationResult.ResultCode
                    ));
                }
                else
                {
                    String message =
                        "ServerCommandQueueProcessor failed to send command, retrying later. " +
                        "Status code: " + commandResponse.StatusCode +
                        ", error message: " + commandResponse.ErrorMessage +
                        ", error technical: " + commandResponse.ErrorTechnical;
                    Logger.Instance.AddEntry(new LogEntry(EventType.Warning, 5, message));
                }
            }
            catch (Exception e)
            {
                retval = false;
                Logger.Instance.AddEntry(new LogEntry(
                    EventType.Warning,
                    5,
                    "ServerCommandQueueProcessor failed to send command, retrying later",
                    e
                ));
            }
            return retval;
        }
    }
}
