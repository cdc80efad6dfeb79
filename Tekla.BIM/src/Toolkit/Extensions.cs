using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace Tekla.BIM.Toolkit
{
    /// <summary>
    /// Defines methods for easier use and implementation of standard .NET libraries.
    /// </summary>
    public static class Extensions
    {
        #region Fields

        /// <summary>
        /// This is the set of scheduled timers that are still pending. Only the keys matter.
        /// Removal from the set decides which of firing or cancelling wins, and the set keeps
        /// pending timers reachable.
        /// </summary>
        private static readonly IDictionary<Timer, object> ScheduleTimers = new ConcurrentDictionary<Timer, object>();

        /// <summary>
        /// These writer settings are shared by every stream write. Entitize encodes line breaks
        /// inside values as character references, so they survive a round trip through the file.
        /// </summary>
        private static readonly XmlWriterSettings XmlWriterSettings =
            new XmlWriterSettings
            {
                ConformanceLevel = ConformanceLevel.Document,
                Indent = true,
                IndentChars = "  ",
                NewLineHandling = NewLineHandling.Entitize
            };

        /// <summary>
        /// This is the per-type XmlSerializer cache shared by every WriteXml and ReadXml overload.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> Serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        #endregion

        #region Structs

        /// <summary>
        /// Defines a value type that is explicitly laid out.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct SingleBits
        {
            #region Fields
            
            /// <summary>
            /// Value and Bits overlap at offset 0, so writing one field and reading the other
            /// reinterprets the same four bytes without any numeric conversion.
            /// </summary>
            [FieldOffset(0)]
            public float Value;

            [FieldOffset(0)]
            public int Bits;

            #endregion

            #region Lifecycle

            /// <summary>
            /// Chaining to this() makes every field definitely assigned, which the compiler
            /// requires before a struct constructor may assign Value. Bits is then read as the raw
            /// pattern of that value.
            /// </summary>
            public SingleBits(float value)
                : this()
            {
                Value = value;
            }

            #endregion
        }

        /// <summary>
        /// Defines a value type that is explicitly laid out.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct DoubleBits
        {
            #region Fields

            /// <summary>
            /// Value and Bits overlap at offset 0, so the eight bytes of a double can be read as a
            /// long with no conversion.
            /// </summary>
            [FieldOffset(0)]
            public double Value;

            [FieldOffset(0)]
            public long Bits;

            #endregion

            #region Lifecycle

            /// <summary>
            /// The parameterless this() call zeroes the struct so that the constructor may assign
            /// Value on its own.
            /// </summary>
            public DoubleBits(double value)
                : this()
            {
                Value = value;
            }

            #endregion
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes a dictionary to a XML file.
        /// </summary>
        /// <param name="dictionary">The dictionary to write.</param>
        /// <param name="path">The path of the XML file to write the dictionary to.</param>
        /// <param name="eventLogWriter">Used to log thrown exceptions.</param>
        /// <returns>
        /// <c>true</c> if the dictionary was successfully written to the XML file;
        /// otherwise <c>false</c>.
        /// </returns>
        public static bool SaveXml(this IDictionary<string, string> dictionary, string path, IEventLogWriter eventLogWriter = null)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // Every exception from creating the directory, opening the file or serializing is
            // caught. The caller gets false, and a log line is written only when a writer was
            // supplied.
            try
            {
                // Create the path

                var directory = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // Write the XML

                using (var file = File.Create(path))
                {
                    // The entries are copied into SerializableDictionary because that is the type
                    // this file writes and the type LoadXml reads back.
                    var serializableDictionary = new SerializableDictionary();

                    foreach (var item in dictionary)
                    {
                        serializableDictionary[item.Key] = item.Value;
                    }

                    file.WriteXml(serializableDictionary);
                }

                // Complete

                return true;
            }
            catch (Exception ex)
            {
                if (eventLogWriter != null)
                {
                    eventLogWriter.WriteLine(null, "Failed to save dictionary to '{0}'  {1}", path, ex);
                }
            }

            return false;
        }

        /// <summary>
        /// This merges the entries from the XML file into the dictionary. Keys in the file
        /// overwrite existing values, and keys not in the file are kept. It returns false when the
        /// file does not exist; that case is not logged.
        /// </summary>
        public static bool LoadXml(this IDictionary<string, string> dictionary, string path, IEventLogWriter eventLogWriter = null)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            // Parse and IO errors are caught and reported as false, not thrown. A null path is the
            // only case that throws.
            try
            {
                if (File.Exists(path))
                {
                    using (var file = File.OpenRead(path))
                    {
                        // The file is fully deserialized before the loop starts. A malformed file
                        // therefore throws before any entry is copied, and the dictionary is left
                        // unchanged.
                        foreach (var item in file.ReadXml<SerializableDictionary>())
                        {
                            dictionary[item.Key] = item.Value;
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                if (eventLogWriter != null)
                {
                    eventLogWriter.WriteLine(null, "Failed to load dictionary from '{0}'  {1}", path, ex);
                }
            }

            return false;
        }

        /// <summary>
        /// Performs an action on the value of an entry within a dictionary.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of keys within the dictionary.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of values within the dictionary.
        /// </typeparam>
        /// <param name="dictionary">The dictionary containing the value.</param>
        /// <param name="key">The key of the value.</param>
        /// <param name="withValue">
        /// The action that performs a task with the value of the entry within the dictionary.
        /// </param>
        /// <returns>The source dictionary.</returns>
        public static IDictionary<TKey, TValue> WithValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Action<TValue> withValue)
        {
            if (withValue == null)
            {
                throw new ArgumentNullException("withValue");
            }

            TValue value;
            // The action runs only when the key is present. The dictionary is returned so that
            // calls can be chained.
            if (dictionary.TryGetValue(key, out value))
            {
                withValue(value);
            }

            return dictionary;
        }

        public static TResult Get<TSource, TResult>(this TSource source, Func<TSource, TResult> getResult, TResult defaultValue = default(TResult))
        {
            if (getResult == null)
            {
                throw new ArgumentNullException("getResult");
            }

            // A null source short-circuits to defaultValue without calling getResult. For a
            // non-nullable value type, source never equals null, so getResult is always called.
            return source != null ? getResult(source) : defaultValue;
        }

        public static TResult Get<TSource, TValue, TResult>(this TSource source, Func<TSource, TValue> getValue, Func<TValue, TResult> getResult, TResult defaultValue = default(TResult))
        {
            if (getValue == null)
            {
                throw new ArgumentNullException("getValue");
            }

            if (getResult == null)
            {
                throw new ArgumentNullException("getResult");
            }

            // Each step is applied only when the previous value is non-null. The first null ends
            // the chain and returns defaultValue.
            if (source != null)
            {
                var value = getValue(source);
                if (value != null)
                {
                    return getResult(value);
                }
            }

            return defaultValue;
        }

        public static TResult Get<TSource, TValue1, TValue2, TResult>(this TSource source, Func<TSource, TValue1> getValue1, Func<TValue1, TValue2> getValue2, Func<TValue2, TResult> getResult, TResult defaultValue = default(TResult))
        {
            if (getValue1 == null)
            {
                throw new ArgumentNullException("getValue1");
            }

            if (getValue2 == null)
            {
                throw new ArgumentNullException("getValue2");
            }

            if (getResult == null)
            {
                throw new ArgumentNullException("getResult");
            }

            // A null at any step returns defaultValue, and the remaining functions are not called.
            if (source != null)
            {
                var value1 = getValue1(source);
                if (value1 != null)
                {
                    var value2 = getValue2(value1);
                    if (value2 != null)
                    {
                        return getResult(value2);
                    }
                }
            }

            return defaultValue;
        }

        public static TResult Get<TSource, TValue1, TValue2, TValue3, TResult>(this TSource source, Func<TSource, TValue1> getValue1, Func<TValue1, TValue2> getValue2, Func<TValue2, TValue3> getValue3, Func<TValue3, TResult> getResult, TResult defaultValue = default(TResult))
        {
            if (getValue1 == null)
            {
                throw new ArgumentNullException("getValue1");
            }

            if (getValue2 == null)
            {
                throw new ArgumentNullException("getValue2");
            }

            if (getValue3 == null)
            {
                throw new ArgumentNullException("getValue3");
            }

            if (getResult == null)
            {
                throw new ArgumentNullException("getResult");
            }

            // A null at any of the three intermediate steps returns defaultValue, and the later
            // functions are skipped.
            if (source != null)
            {
                var value1 = getValue1(source);
                if (value1 != null)
                {
                    var value2 = getValue2(value1);
                    if (value2 != null)
                    {
                        var value3 = getValue3(value2);
                        if (value3 != null)
                        {
                            return getResult(value3);
                        }
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Discards not needed items in a <see cref="Stack{T}">stack</see>.
        /// </summary>
        /// <typeparam name="T">
        /// The type of elements in the stack.
        /// </typeparam>
        /// <param name="stack">The <see cref="Stack{T}"/> to reduce.</param>
        /// <param name="count">The number of most recent items to keep.</param>
        public static void Keep<T>(this Stack<T> stack, int count)
        {
            // A count of zero or less empties the stack. When the stack already holds count items
            // or fewer, it is left untouched.
            if (count > 0)
            {
                if (stack.Count > count)
                {
                    // The most recent items are moved into a temporary stack, and then the stack
                    // is cleared and refilled from it. Popping twice restores the original order.
                    // For example, a stack of 1 to 5 with 5 on top, kept to 2, becomes 4 and 5
                    // with 5 still on top.
                    var recentItemsStack = new Stack<T>();
                    while (stack.Count > 0 && recentItemsStack.Count < count)
                    {
                        recentItemsStack.Push(stack.Pop());
                    }

                    stack.Clear();
                    while (recentItemsStack.Count > 0)
                    {
                        stack.Push(recentItemsStack.Pop());
                    }
                }
            }
            else
            {
                stack.Clear();
            }
        }

        /// <summary>
        /// Preserves the remote server-side stack trace so that when the exception is re-thrown, the originated
        /// stack trace is preserved in the exception instance.
        /// </summary>
        /// <param name="exception">
        /// The exception whose stack trace is to be preserved.
        /// </param>
        /// <returns>
        /// The same exception instance with its stack trace preserved.
        /// </returns>
        public static Exception PreserveStackTrace(this Exception exception)
        {
            // The cross-app-domain streaming context and the object manager fixup reproduce what
            // remoting does on deserialization. The stack trace captured by GetObjectData is
            // stored back into the exception as its remote stack trace, so a later throw of the
            // same instance adds to that text instead of replacing it.
            var context = new StreamingContext(StreamingContextStates.CrossAppDomain);
            var manager = new ObjectManager(null, context);
            var info = new SerializationInfo(exception.GetType(), new FormatterConverter());

            // The stack trace must be captured here, before the exception is thrown again, because
            // throwing resets the live trace.
            exception.GetObjectData(info, context);
            manager.RegisterObject(exception, 1, info);
            // DoFixups runs the exception's deserialization handling on the already existing
            // instance. The instance is changed in place, and that same reference is returned.
            manager.DoFixups();

            return exception;
        }

        /// <summary>
        /// Adds a continuation to the task, passing it a <see cref="Continuation"/> that can be used to await the 
        /// task using the correct <see cref="TaskScheduler"/> and unwraps any exception wrapped by the
        /// <see cref="AggregateException"/>.
        /// </summary>
        /// <param name="task">The current task being awaited.</param>
        /// <param name="continuation">The action to run when the task completes.</param>
        /// <returns>
        /// A new continuation task.
        /// </returns>
        public static Task Await(
            this Task task,
            Continuation continuation)
        {
            return Await(task, CancellationToken.None, continuation);
        }

        /// <summary>
        /// Adds a continuation to the task, passing it a <see cref="Continuation"/> that can be used to await the 
        /// task using the correct <see cref="TaskScheduler"/> and unwraps any exception wrapped by the
        /// <see cref="AggregateException"/>.
        /// </summary>
        /// <param name="task">The current task being awaited.</param>
        /// <param name="cancellationToken">The cancellation token that will be assigned to the new task.</param>
        /// <param name="continuation">The action to run when the task completes.</param>
        /// <returns>
        /// A new continuation task.
        /// </returns>
        public static Task Await(
            this Task task,
            CancellationToken cancellationToken,
            Continuation continuation)
        {
            if (continuation == null)
            {
                throw new ArgumentNullException("continuation");
            }

            // TaskContinuationOptions.None makes the continuation run however the antecedent ends,
            // whether completed, faulted or cancelled. The continuation itself decides what to do
            // by calling its callback. If the token is cancelled first, the continuation task is
            // cancelled and the delegate does not run.
            return task.ContinueWith(
                AsTaskContinuation(continuation),
                cancellationToken,
                TaskContinuationOptions.None,
                GetTaskScheduler());
        }

        /// <summary>
        /// Adds a continuation to the task, passing it a <see cref="Continuation{TResult}"/> that can be used to await
        /// the task using the correct <see cref="TaskScheduler"/> and unwraps any exception wrapped by the
        /// <see cref="AggregateException"/>.
        /// </summary>
        /// <param name="task">The current task being awaited.</param>
        /// <param name="continuation">The action to run when the task completes.</param>
        /// <returns>
        /// A new continuation task.
        /// </returns>
        public static Task Await<TResult>(
            this Task<TResult> task,
            Continuation<TResult> continuation)
        {
            return Await(task, CancellationToken.None, continuation);
        }

        /// <summary>
        /// Adds a continuation to the task, passing it a <see cref="Continuation{TResult}"/> that can be used to await
        /// the task using the correct <see cref="TaskScheduler"/> and unwraps any exception wrapped by the
        /// <see cref="AggregateException"/>.
        /// </summary>
        /// <param name="task">The current task being awaited.</param>
        /// <param name="cancellationToken">The cancellation token that will be assigned to the new task.</param>
        /// <param name="continuation">The action to run when the task completes.</param>
        /// <returns>
        /// A new continuation task.
        /// </returns>
        public static Task Await<TResult>(
            this Task<TResult> task,
            CancellationToken cancellationToken,
            Continuation<TResult> continuation)
        {
            if (continuation == null)
            {
                throw new ArgumentNullException("continuation");
            }

            // The continuation runs on every outcome of the antecedent. The token cancels only the
            // continuation task, not the task being awaited.
            return task.ContinueWith(
                AsTaskContinuation(continuation),
                cancellationToken,
                TaskContinuationOptions.None,
                GetTaskScheduler());
        }

        private static Action<Task> AsTaskContinuation(this Continuation continuation)
        {
            // The continuation is given a callback. Calling it rethrows the first inner exception
            // of a faulted task with its original trace preserved, instead of the
            // AggregateException wrapper. For a task that completed or was cancelled, Exception is
            // null, so the callback returns normally.
            return task => continuation(() =>
            {
                if (task.Exception != null)
                {
                    // Only InnerException is rethrown, so any further exceptions inside the
                    // AggregateException are not passed on.
                    throw task.Exception.InnerException.PreserveStackTrace();
                }
            });
        }

        private static Action<Task<TResult>> AsTaskContinuation<TResult>(this Continuation<TResult> continuation)
        {
            // The callback rethrows the unwrapped fault in the same way as the non-generic
            // version, and otherwise yields the task's result.
            return task => continuation(() =>
            {
                if (task.Exception != null)
                {
                    throw task.Exception.InnerException.PreserveStackTrace();
                }

                // Result is read only after the fault check, so a faulted task surfaces its inner
                // exception here rather than an AggregateException.
                return task.Result;
            });
        }

        /// <summary>
        /// The scheduler is chosen when Await is called, not when the task finishes. If the calling
        /// thread has a synchronization context, such as a UI thread, the continuation is posted
        /// back to it. Otherwise the ambient scheduler is used.
        /// </summary>
        private static TaskScheduler GetTaskScheduler()
        {
            return SynchronizationContext.Current != null
                       ? TaskScheduler.FromCurrentSynchronizationContext()
                       : TaskScheduler.Current;
        }

        /// <summary>
        /// Schedules the specified <paramref name="action"/> to be called after the specified number of milliseconds
        /// have passed because because some of these tasks are relatively time consuming they get executed in the 
        /// background after waiting for a while.
        /// </summary>
        /// <param name="action">The <see cref="Action"/> to invoke after the delay has passed.</param>
        /// <param name="delayInMilliseconds">The amount of time in milliseconds that must pass before the action is invoked.</param>
        /// <returns>A disposable instance that can be used to cancel the scheduled action.</returns>
        public static IDisposable Schedule(this Action action, int delayInMilliseconds)
        {
            if (delayInMilliseconds < 0)
            {
                throw new ArgumentOutOfRangeException("delayInMilliseconds");
            }

            // The timer variable is declared before it is assigned so that the callback closure
            // can refer to the timer that invokes it.
            Timer timer = null;
            // No due time is passed, so the timer is created idle. It cannot fire before it has
            // been registered in ScheduleTimers below.
            timer = new Timer(
                param0 =>
                {
                    // Remove works as a one-time claim. Only the first of the callback or the
                    // returned token to remove the timer disposes it. This means the action runs
                    // at most once, and never after the token has been disposed first.
                    if (ScheduleTimers.Remove(timer))
                    {
                        timer.Dispose();
                        // The action runs on a thread-pool timer thread, not on the caller's
                        // thread.
                        action();
                    }
                });

            // Registration must come before Change starts the countdown. Otherwise a zero or very
            // short delay could fire before the timer is in the set, and Remove would fail, so the
            // action would be skipped. Holding the timer in this static set also keeps it
            // reachable until it fires or is cancelled.
            ScheduleTimers.Add(timer, null);
            // Timeout.Infinite as the period makes this a single shot. A delay of 0 fires as soon
            // as a pool thread picks it up.
            timer.Change(delayInMilliseconds, Timeout.Infinite);

            // Disposing the token cancels only if the timer has not fired yet. Disposing it again,
            // or after the action has run, does nothing.
            return new DisposableToken(
                () =>
                {
                    if (ScheduleTimers.Remove(timer))
                    {
                        timer.Dispose();
                    }
                });
        }

        /// <summary>
        /// Creates a <typeparamref name="TDelegate"/> that represents a static or closed method.
        /// </summary>
        /// <typeparam name="TDelegate">
        /// The type of delegate to create.
        /// </typeparam>
        /// <param name="methodInfo">The method for which to create a delegate.</param>
        /// <returns>A <typeparamref name="TDelegate"/> of the specified type whose behavior
        /// corresponds to the specified method, or <c>null</c> if the method fails to be bound. </returns>
        public static TDelegate CreateDelegate<TDelegate>(this MethodInfo methodInfo)
            where TDelegate : class
        {
            // Passing false makes binding failures return null instead of throwing. The as cast
            // also yields null if TDelegate is not a delegate type.
            return Delegate.CreateDelegate(typeof(TDelegate), methodInfo, false) as TDelegate;
        }

        /// <summary>
        /// Creates a <typeparamref name="TDelegate"/> with the specified <the type of > class to the given
        /// non-static method.
        /// </summary>
        /// <typeparam name="TDelegate">
        /// The type of delegate to create.
        /// </typeparam>
        /// <param name="methodInfo">The method for which to create a delegate.</param>
        /// <param name="objectInstance">The object instance to which the delegate is bound
        /// (or <c>null</c> to treat the first parameter of the method as the <paramref name="objectInstance"/>).</param>
        /// <returns>A delegate of the specified type whose behavior
        /// corresponds to the specified method, or <c>null</c> if the method fails to be bound. </returns>
        public static TDelegate CreateDelegate<TDelegate>(this MethodInfo methodInfo, object objectInstance)
            where TDelegate : class
        {
            // Binding failures return null rather than throwing, because false is passed for
            // throwOnBindFailure.
            return Delegate.CreateDelegate(
                typeof(TDelegate), objectInstance, methodInfo, false) as TDelegate;
        }

        /// <summary>
        /// Attempts to update the value associated with the specified key within the dictionary.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of keys within the dictionary.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of values within the dictionary.
        /// </typeparam>
        /// <param name="dictionary">The dictionary containing the value to update.</param>
        /// <param name="key">The key of the value updated.</param>
        /// <param name="value">The value to set for the specified key.</param>
        /// <returns>
        /// <c>true</c> if the key exists within the dictionary and the value has been updated;
        /// otherwise, <c>false</c>.
        /// </returns>
        public static bool TryUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // The read-only check comes first, so a read-only dictionary returns false without the
            // key being looked up. The method only replaces values and never adds a key.
            if (dictionary.IsReadOnly || !dictionary.ContainsKey(key))
            {
                return false;
            }

            dictionary[key] = value;

            return true;
        }

        /// <summary>
        /// Attempts to update the value associated with the specified key within the dictionary.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of keys within the dictionary.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of values within the dictionary.
        /// </typeparam>
        /// <param name="dictionary">The dictionary containing the value to update.</param>
        /// <param name="key">The key of the value updated.</param>
        /// <param name="value">The value to set for the specified key.</param>
        /// <param name="replaced">
        /// The value that was stored in the dictionary, if the key was found and the value replaced;
        /// otherwise, the default value for the type of the <paramref name="replaced"/> parameter.
        /// </param>
        /// <returns>
        /// <c>true</c> if the key exists within the dictionary and the value has been updated;
        /// otherwise, <c>false</c>.
        /// </returns>
        public static bool TryUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value, out TValue replaced)
        {
            // The lookup runs before the read-only check. On a read-only dictionary that holds the
            // key, replaced carries the current value even though false is returned.
            if (dictionary.TryGetValue(key, out replaced) && !dictionary.IsReadOnly)
            {
                dictionary[key] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Attempts to update the value associated with the specified key within the dictionary.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of keys within the dictionary.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of values within the dictionary.
        /// </typeparam>
        /// <param name="dictionary">The dictionary containing the value to update.</param>
        /// <param name="key">The key of the value updated.</param>
        /// <param name="updateValue">
        /// The function used to update the stored value for the specified key.
        /// </param>
        /// <returns>
        /// <c>true</c> if the key exists within the dictionary and the value has been updated;
        /// otherwise, <c>false</c>.
        /// </returns>
        public static bool TryUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue, TValue> updateValue)
        {
            TValue existingValue;
            // updateValue is called only when the key exists and the dictionary is writable. It
            // receives the key and the current value, and its result replaces that value.
            if (!dictionary.IsReadOnly && dictionary.TryGetValue(key, out existingValue))
            {
                var value = updateValue(key, existingValue);
                dictionary[key] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts an item to the <see cref="IList{T}"/> after specified item.
        /// </summary>
        /// <typeparam name="T">
        /// The type of elements in the list.
        /// </typeparam>
        /// <param name="list">The list to insert the item to.</param>
        /// <param name="item">The object that should be inserted to the list.</param>
        /// <param name="after">The object after which the <paramref name="item"/> should be inserted.</param>
        /// <returns>
        /// <c>true</c> if the <paramref name="item"/> was successfully inserted; otherwise <c>false</c>.
        /// </returns>
        public static bool InsertAfter<T>(this IList<T> list, T item, T after)
        {
            // IndexOf finds the first equal item, so with duplicates the new item goes after the
            // first occurrence. When after is not in the list, nothing is inserted.
            var index = list.IndexOf(after);
            if (index >= 0)
            {
                list.Insert(index + 1, item);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts an item to the <see cref="IList{T}"/> before specified item.
        /// </summary>
        /// <typeparam name="T">
        /// The type of elements in the list.
        /// </typeparam>
        /// <param name="list">The list to insert the item to.</param>
        /// <param name="item">The object that should be inserted to the list.</param>
        /// <param name="before">The object before which the <paramref name="item"/> should be inserted.</param>
        /// <returns>
        /// <c>true</c> if the <paramref name="item"/> was successfully inserted; otherwise <c>false</c>.
        /// </returns>
        public static bool InsertBefore<T>(this IList<T> list, T item, T before)
        {
            // The item is inserted at the index of the first occurrence of before, which pushes
            // that occurrence one place later.
            var index = list.IndexOf(before);
            if (index >= 0)
            {
                list.Insert(index, item);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a <see cref="HashSet{T}"/> from an <see cref="IEnumerable{T}"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type of elements in the <see cref="IEnumerable{T}"/>.
        /// </typeparam>
        /// <param name="source">
        /// The <see cref="IEnumerable{T}"/> to create a <see cref="HashSet{T}"/> from.
        /// </param>
        /// <returns>
        /// A <see cref="HashSet{T}"/> that contains the elements from the input sequence.
        /// </returns>
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
        {
            // Duplicates in the source collapse into a single element under the default equality
            // comparer.
            return new HashSet<T>(source);
        }

        /// <summary>
        /// Creates a <see cref="HashSet{T}"/> from an <see cref="IEnumerable{T}"/> using the specified 
        /// <see cref="IEqualityComparer{T}">comparer</see>.
        /// </summary>
        /// <typeparam name="T">
        /// The type of elements in the <see cref="IEnumerable{T}"/>.
        /// </typeparam>
        /// <param name="source">
        /// The <see cref="IEnumerable{T}"/> to create a <see cref="HashSet{T}"/> from.
        /// </param>
        /// <param name="comparer">
        /// The <see cref="IEqualityComparer{TKey}"/> to compare keys.
        /// </param>
        /// <returns>
        /// A <see cref="HashSet{T}"/> that contains the elements from the input sequence.
        /// </returns>
        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer)
        {
            // Duplicates are decided by the supplied comparer.
            return new HashSet<T>(source, comparer);
        }

        #region Implementation of System.Collections

        /// <summary>
        /// Adds a range of (type-agnostic) elements to the list.
        /// </summary>
        /// <param name="target">The list to add the elements to.</param>
        /// <param name="source">The collection of elements to add to the end of the list.</param>
        public static void AddRange(this IList target, IEnumerable source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Each element is added in order through the non-generic Add, so the list decides
            // whether it accepts the element's type.
            foreach (var item in source)
            {
                target.Add(item);
            }
        }

        #endregion

        #region Implementation of System.Collections.Generic

        /// <summary>
        /// Attempts to remove and return the value that has the specified key from the dictionary.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of keys of the dictionary.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of values of the dictionary.
        /// </typeparam>
        /// <param name="dictionary">The dictionary to attempt to remove and return the value from.</param>
        /// <param name="key">The key of the element to remove and return.</param>
        /// <param name="removedValue">
        /// The removed value, if the key exists; otherwise the default value for the type of 
        /// the <paramref name="removedValue"/> parameter.
        /// </param>
        /// <returns>
        /// <c>true</c> if the key exists in the dictionary and could be removed;
        /// otherwise, <c>false</c>.
        /// </returns>
        public static bool TryRemove<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, out TValue removedValue)
        {
            // A ConcurrentDictionary removes the entry atomically. For other dictionaries, the
            // lookup and the removal are two separate calls.
            var concurrentDictionary = dictionary as ConcurrentDictionary<TKey, TValue>;
            if (concurrentDictionary != null)
            {
                return concurrentDictionary.TryRemove(key, out removedValue);
            }

            // A read-only dictionary reports false with a default value rather than throwing from
            // Remove.
            if (dictionary.IsReadOnly)
            {
                removedValue = default(TValue);
                return false;
            }

            // The value is read before removal so that it can be returned. If the key is absent,
            // removedValue is the default value and Remove is not attempted.
            return dictionary.TryGetValue(key, out removedValue) && dictionary.Remove(key);
        }

        /// <summary>
        /// Attempts to add a key-value pair to the dictionary.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of keys of the dictionary.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of values of the dictionary.
        /// </typeparam>
        /// <param name="dictionary">The dictionary to add the key-value pair to.</param>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="value">The value of the element to add.</param>
        /// <returns>
        /// <c>true</c> if the key-value pair was added to the dictionary successfully.
        /// <c>false</c> if the key already exists,
        /// if the dictionary is read-only, or
        /// if the key is <c>null</c>.
        /// </returns>
        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // A ConcurrentDictionary adds the entry atomically. Other dictionaries are checked and
            // then added to in two steps.
            var concurrentDictionary = dictionary as ConcurrentDictionary<TKey, TValue>;
            if (concurrentDictionary != null)
            {
                return concurrentDictionary.TryAdd(key, value);
            }

            // A read-only dictionary or an existing key returns false instead of letting Add
            // throw.
            if (dictionary.IsReadOnly || dictionary.ContainsKey(key))
            {
                return false;
            }

            dictionary.Add(key, value);
            return true;
        }

        /// <summary>
        /// Attempts to add a key-value pair to the dictionary.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of keys of the dictionary.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of values of the dictionary.
        /// </typeparam>
        /// <param name="dictionary">The dictionary to add the key-value pair to.</param>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="valueFactory">
        /// The factory function used to generate a value for the specified <paramref name="key"/>.
        /// </param>
        /// <returns>
        /// <c>true</c> if the key-value pair was added to the dictionary successfully.
        /// <c>false</c> if the key already exists,
        /// if the dictionary is read-only, or
        /// if the key is <c>null</c>.
        /// </returns>
        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
        {
            // On the concurrent path, valueFactory is called before TryAdd, so it runs even when
            // the key already exists.
            var concurrentDictionary = dictionary as ConcurrentDictionary<TKey, TValue>;
            if (concurrentDictionary != null)
            {
                return concurrentDictionary.TryAdd(key, valueFactory(key));
            }

            if (dictionary.IsReadOnly || dictionary.ContainsKey(key))
            {
                return false;
            }

            // On this path, the factory runs only after the key is known to be absent.
            dictionary.Add(key, valueFactory(key));
            return true;
        }

        #endregion

        #region Implementation of System.Collections.BitArray

        /// <summary>
        /// Converts a <see cref="Byte"/> array to a <see cref="BitArray"/>.
        /// </summary>
        /// <param name="array">The <see cref="Byte"/> array to convert.</param>
        /// <returns>A <see cref="BitArray"/> that contains the
        /// bit values copied from the input sequence.</returns>
        public static BitArray ToBitArray(this Byte[] array)
        {
            // BitArray takes the bits of each byte starting from the least significant bit.
            return new BitArray(array);
        }

        /// <summary>
        /// Converts a <see cref="BitArray"/> to a <see cref="Byte"/> array.
        /// </summary>
        /// <param name="bitArray">The <see cref="BitArray"/> to convert.</param>
        /// <returns>A byte array represented by the specified bit array.</returns>
        public static byte[] ToByteArray(this BitArray bitArray)
        {
            // Bits are rounded up to whole bytes. For example, 10 bits need (10 + 7) / 8 = 2
            // bytes, 16 bits need 2 bytes, and 0 bits give an empty array. Unused high bits in the
            // last byte are left zero.
            var bytes = new byte[(bitArray.Length + 7) / 8];
            bitArray.CopyTo(bytes, 0);

            return bytes;
        }

        #endregion

        /// <summary>
        /// Gets an item from a dictionary according to the specified key.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of the keys in the <paramref name="dictionary"/>.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of the values in the <paramref name="dictionary"/>.
        /// </typeparam>
        /// <param name="dictionary">The dictionary to get the item from.</param>
        /// <param name="key">The key of the item to get.</param>
        /// <param name="valueFactory">
        /// The factory function used to generate a value for the specified <paramref name="key"/>.
        /// </param>
        /// <returns>
        /// An instance of <typeparamref name="TValue"/> for the specified key.
        /// </returns>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
        {
            // Unlike GetOrAdd, the factory's value is returned but never stored, so every miss
            // calls the factory again.
            if (valueFactory == null)
            {
                throw new ArgumentNullException("valueFactory");
            }

            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = valueFactory(key);
            }

            return value;
        }

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of keys within the dictionary.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of values within the dictionary.
        /// </typeparam>
        /// <param name="dictionary">The dictionary to use.</param>
        /// <param name="key">The key of the value to get.</param>
        /// <returns>
        /// The value stored with the specified key; otherwise the default value of type <typeparamref name="TValue"/>
        /// if the key was not present in the dictionary.
        /// </returns>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = default(TValue);
            }

            return value;
        }

        /// <summary>
        /// Gets the value associated with the specified key.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of keys within the dictionary.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of values within the dictionary.
        /// </typeparam>
        /// <param name="dictionary">The dictionary to use.</param>
        /// <param name="key">The key of the value to get.</param>
        /// <param name="defaultValue">Value to use for non-existing key.</param>
        /// <returns>
        /// The value stored with the specified key; otherwise
        /// the <paramref name="defaultValue"/> if the key was not present in the dictionary.
        /// </returns>
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Serializes an object to an XML stream.
        /// </summary>
        /// <param name="stream">The XML stream to serialize the object to.</param>
        /// <param name="item">The object to serialize into XML.</param>
        /// <param name="defaultNamespace">Default ({blank}) XML namespace.</param>
        public static void WriteXml(this Stream stream, object item, string defaultNamespace = "")
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Mapping the empty prefix to defaultNamespace replaces the serializer's default xsi
            // and xsd namespace declarations on the root element.
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, defaultNamespace);

            // XmlWriterSettings leaves CloseOutput false, so disposing the writer flushes it but
            // leaves the caller's stream open.
            using (var writer = XmlWriter.Create(stream, XmlWriterSettings))
            {
                // The serializer is chosen from the runtime type of item, not the declared type,
                // so derived objects are written as themselves.
                item.GetType().GetXmlSerializer().Serialize(writer, item, namespaces);
            }
        }

        /// <summary>
        /// Serializes an object to an XML text writer.
        /// </summary>
        /// <param name="writer">The XML text writer to serialize the object to.</param>
        /// <param name="item">The object to serialize into XML.</param>
        /// <param name="defaultNamespace">Default ({blank}) XML namespace.</param>
        public static void WriteXml(this TextWriter writer, object item, string defaultNamespace = "")
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, defaultNamespace);

            // This uses the runtime type of item, as the stream overload does. Here the writer's
            // own settings apply, not the shared indentation settings.
            item.GetType().GetXmlSerializer().Serialize(writer, item, namespaces);
        }

        /// <summary>
        /// Serializes an object to an XML writer.
        /// </summary>
        /// <param name="writer">The XML writer to serialize the object to.</param>
        /// <param name="item">The object to serialize into XML.</param>
        /// <param name="defaultNamespace">Default ({blank}) XML namespace.</param>
        public static void WriteXml(this XmlWriter writer, object item, string defaultNamespace = "")
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, defaultNamespace);

            item.GetType().GetXmlSerializer().Serialize(writer, item, namespaces);
        }

        /// <summary>
        /// Gets a serializer for the specified type.
        /// </summary>
        /// <param name="type">The type of the serializer to get.</param>
        /// <returns>A serializer of the specified type.</returns>
        public static XmlSerializer GetXmlSerializer(this Type type)
        {
            // Constructing an XmlSerializer for a type is costly, so one serializer per type is
            // cached for the life of the process. Under a race, GetOrAdd may build a serializer
            // twice, but only one is stored and returned.
            return Serializers.GetOrAdd(type, missingType => new XmlSerializer(missingType));
        }

        /// <summary>
        /// Deserializes an object from an XML stream.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize.</typeparam>
        /// <param name="stream">The XML stream to deserialize the object from.</param>
        /// <returns>The deserialized object.</returns>
        public static T ReadXml<T>(this Stream stream)
        {
            return (T)stream.ReadXml(typeof(T));
        }

        /// <summary>
        /// Deserializes an object from an XML text reader.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize.</typeparam>
        /// <param name="reader">The XML text reader to deserialize the object from.</param>
        /// <returns>The deserialized object.</returns>
        public static T ReadXml<T>(this TextReader reader)
        {
            return (T)reader.ReadXml(typeof(T));
        }

        /// <summary>
        /// Deserializes an object from an XML reader.
        /// </summary>
        /// <typeparam name="T">The type of the object to deserialize.</typeparam>
        /// <param name="reader">The XML reader to deserialize the object from.</param>
        /// <returns>The deserialized object.</returns>
        public static T ReadXml<T>(this XmlReader reader)
        {
            return (T)reader.ReadXml(typeof(T));
        }

        /// <summary>
        /// Deserializes an object from an XML stream.
        /// </summary>
        /// <param name="stream">The XML stream to deserialize the object from.</param>
        /// <param name="type">The type of the object to deserialize.</param>
        /// <returns>The deserialized object.</returns>
        public static object ReadXml(this Stream stream, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // XmlReader.Create leaves CloseInput false by default, so the caller still owns and
            // must close the stream.
            using (var reader = XmlReader.Create(stream))
            {
                // The result's type is whatever the cached serializer for type produces.
                // ReadXml<T> then casts it to T.
                return type.GetXmlSerializer().Deserialize(reader);
            }
        }

        /// <summary>
        /// Deserializes an object from an XML text reader.
        /// </summary>
        /// <param name="reader">The XML text reader to deserialize the object from.</param>
        /// <param name="type">The type of the object to deserialize.</param>
        /// <returns>The deserialized object.</returns>
        public static object ReadXml(this TextReader reader, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            return type.GetXmlSerializer().Deserialize(reader);
        }

        /// <summary>
        /// Deserializes an object from an XML reader.
        /// </summary>
        /// <param name="reader">The XML reader to deserialize the object from.</param>
        /// <param name="type">The type of the object to deserialize.</param>
        /// <returns>The deserialized object.</returns>
        public static object ReadXml(this XmlReader reader, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            return type.GetXmlSerializer().Deserialize(reader);
        }

        /// <summary>
        /// Gets an item from a dictionary according to the specified key.
        /// If the specified key was not found the specified factory method is used to generate the value
        /// with which a new entry is added to the dictionary.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of the keys in the <paramref name="dictionary"/>.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of the values in the <paramref name="dictionary"/>.
        /// </typeparam>
        /// <param name="dictionary">The dictionary to get or set the item from.</param>
        /// <param name="key">The key of the item to get or set.</param>
        /// <param name="valueFactory">
        /// The factory function used to generate a value for the specified <paramref name="key"/>.
        /// </param>
        /// <returns>
        /// An instance of <typeparamref name="TValue"/> for the specified key.
        /// </returns>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TKey, TValue> valueFactory)
        {
            if (valueFactory == null)
            {
                throw new ArgumentNullException("valueFactory");
            }

            // ConcurrentDictionary.GetOrAdd may call the factory more than once under contention,
            // but it returns a single stored value.
            var concurrentDictionary = dictionary as ConcurrentDictionary<TKey, TValue>;
            if (concurrentDictionary != null)
            {
                return concurrentDictionary.GetOrAdd(key, valueFactory);
            }

            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                // The factory result is stored and also returned, so later calls return the same
                // instance without calling the factory again.
                dictionary.Add(key, value = valueFactory(key));
            }

            return value;
        }

        #endregion

        #region Missing string methods

        /// <summary>
        /// Formats a string using <see cref="CultureInfo.InvariantCulture"/>.
        /// </summary>
        /// <param name="format">The string format.</param>
        /// <param name="data">The source.</param>
        /// <returns>
        /// The result of invariant format.
        /// </returns>
        public static string FormatInvariant(this string format, params object[] data)
        {
            // The invariant culture keeps numbers and dates in the same format on every machine.
            return string.Format(CultureInfo.InvariantCulture, format, data);
        }

        /// <summary>
        /// Gets all properties of this <see cref="Type"/> annotated with the attribute
        /// of the specified type <typeparamref name="TAttribute"/>.
        /// </summary>
        /// <typeparam name="TAttribute">The type of the attribute to use as the filter.</typeparam>
        /// <param name="type">The type to get the properties from.</param>
        /// <param name="bindingFlags">
        /// A bitmask comprised of one or more <see cref="BindingFlags"/> that specify how
        /// the search is conducted.
        /// </param>
        /// <returns>An enumeration of all properties with the specified attribute.</returns>
        public static IEnumerable<Tuple<PropertyInfo, TAttribute>> GetPropertiesWith<TAttribute>(this Type type, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.Instance)
            where TAttribute : Attribute
        {
            // One tuple is produced for each matching attribute instance. A property with several
            // such attributes appears several times, and a property with none does not appear.
            return type.GetProperties(bindingFlags).
                SelectMany(
                    propertyInfo => propertyInfo.GetCustomAttributes<TAttribute>(),
                    (propertyInfo, attribute) => Tuple.Create(propertyInfo, attribute));
        }

        /// <summary>
        /// Gets all exported types of this <see cref="Assembly"/> annotated with the attribute
        /// of the specified type <typeparamref name="TAttribute"/>.
        /// </summary>
        /// <typeparam name="TAttribute">The type of the attribute to use as the filter.</typeparam>
        /// <param name="assembly">The assembly to get the exported types from.</param>
        /// <returns>An enumeration of all exported types of this <see cref="Assembly"/> annotated with the specified attribute.</returns>
        public static IEnumerable<Tuple<Type, TAttribute>> GetExportedTypesWith<TAttribute>(this Assembly assembly)
            where TAttribute : Attribute
        {
            // Only public types visible outside the assembly are searched. A type appears once for
            // each matching attribute it carries.
            return assembly.GetExportedTypes().
                SelectMany(
                    type => type.GetCustomAttributes<TAttribute>(),
                    (type, attribute) => Tuple.Create(type, attribute));
        }

        /// <summary>
        /// Gets all methods of this <see cref="Type"/> annotated with the attribute
        /// of the specified type <typeparamref name="TAttribute"/>.
        /// </summary>
        /// <typeparam name="TAttribute">The type of the attribute to use as the filter.</typeparam>
        /// <param name="type">The type to get the methods from.</param>
        /// <param name="bindingFlags">
        /// A bitmask comprised of one or more <see cref="BindingFlags"/> that specify how
        /// the search is conducted.
        /// </param>
        /// <returns>An enumeration of all methods with the specified attribute.</returns>
        public static IEnumerable<Tuple<MethodInfo, TAttribute>> GetMethodsWith<TAttribute>(this Type type, BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public)
            where TAttribute : Attribute
        {
            // As with properties, a method appears once for each matching attribute. The default
            // flags limit the search to public instance methods.
            return type.GetMethods(bindingFlags)
                .SelectMany(
                    methodInfo => methodInfo.GetCustomAttributes<TAttribute>(),
                    (methodInfo, attribute) => Tuple.Create(methodInfo, attribute));
        }

        /// <summary>
        /// Removes a given amount of characters from the end of the text.
        /// </summary>
        /// <param name="text">The text to remove characters from.</param>
        /// <param name="characters">The amount of characters to remove.</param>
        /// <returns>
        /// A trimmed version of the given <paramref name="text"/>. If the
        /// <paramref name="characters"/> is larger or equal to the length of the <paramref name="text"/>
        /// an empty string <see cref="string.Empty"/> is returned instead.
        /// </returns>
        public static string TrimEnd(this string text, int characters)
        {
            if (characters < 0)
            {
                throw new ArgumentOutOfRangeException("characters", "Must be greater or equal to zero.");
            }

            // Removing more characters than the text holds yields an empty string. For example,
            // "abcdef" with 2 gives "abcd", and with 10 gives "".
            return text.Substring(0, Math.Max(0, text.Length - characters));
        }

        /// <summary>
        /// Removes a given amount of characters from the beginning of the text.
        /// </summary>
        /// <param name="text">The text to remove characters from.</param>
        /// <param name="characters">The amount of characters to remove.</param>
        /// <returns>
        /// A trimmed version of the given <paramref name="text"/>. If the
        /// <paramref name="characters"/> is larger or equal to the length of the <paramref name="text"/>
        /// an empty string <see cref="string.Empty"/> is returned instead.
        /// </returns>
        public static string TrimStart(this string text, int characters)
        {
            if (characters < 0)
            {
                throw new ArgumentOutOfRangeException("characters", "Must be greater or equal to zero.");
            }

            // The start index is clamped to the length, so an oversized count yields an empty
            // string. For example, "abcdef" with 2 gives "cdef".
            return text.Substring(Math.Min(characters, text.Length));
        }

        #endregion

        /// <summary>
        /// Gets a custom attribute for the specified assembly.
        /// </summary>
        /// <typeparam name="TAttribute">
        /// The attribute type to look for.
        /// </typeparam>
        /// <param name="assembly">
        /// The assembly to look the attribute from.
        /// </param>
        /// <returns>The first occurrence of the attribute (or null if no match was found).</returns>
        public static TAttribute GetCustomAttribute<TAttribute>(this Assembly assembly)
            where TAttribute : Attribute
        {
            // This returns the first matching attribute, or null when there is none.
            return assembly.GetCustomAttributes<TAttribute>().FirstOrDefault();
        }

        /// <summary>
        /// Gets a custom attribute for the specified type.
        /// </summary>
        /// <typeparam name="TAttribute">
        /// The attribute type to look for.
        /// </typeparam>
        /// <param name="memberInfo">
        /// The member type to get the attribute from.
        /// </param>
        /// <returns>The first occurrence of the attribute (or null if no match was found).</returns>
        public static TAttribute GetCustomAttribute<TAttribute>(this MemberInfo memberInfo)
                    where TAttribute : Attribute
        {
            return memberInfo.GetCustomAttributes<TAttribute>().FirstOrDefault();
        }

        /// <summary>
        /// Gets custom attributes for the specified assembly.
        /// </summary>
        /// <typeparam name="TAttribute">
        /// The attribute type to look for.
        /// </typeparam>
        /// <param name="assembly">
        /// The assembly to get the attributes from.
        /// </param>
        /// <returns>An enumeration of the matching attribute types; empty if no match was found.</returns>
        public static IEnumerable<TAttribute> GetCustomAttributes<TAttribute>(this Assembly assembly)
            where TAttribute : Attribute
        {
            // OfType also matches attributes derived from TAttribute, not only the exact type.
            return Attribute.GetCustomAttributes(assembly).OfType<TAttribute>();
        }

        /// <summary>
        /// Gets custom attributes for the specified type.
        /// </summary>
        /// <typeparam name="TAttribute">
        /// The attribute type to look for.
        /// </typeparam>
        /// <param name="memberInfo">
        /// The member type to get the attributes from.
        /// </param>
        /// <returns>An enumeration of the matching attribute types; empty if no match was found.</returns>
        public static IEnumerable<TAttribute> GetCustomAttributes<TAttribute>(this MemberInfo memberInfo)
            where TAttribute : Attribute
        {
            // Attribute.GetCustomAttributes includes inherited attributes by default. OfType keeps
            // TAttribute and its subclasses.
            return Attribute.GetCustomAttributes(memberInfo).OfType<TAttribute>();
        }

        /// <summary>
        /// Clears the collection and returns all items.
        /// </summary>
        /// <typeparam name="T">
        /// The type of elements.
        /// </typeparam>
        /// <param name="collection">
        /// The collection.
        /// </param>
        /// <returns>
        /// Array of all items.
        /// </returns>
        public static T[] RemoveAll<T>(this ICollection<T> collection)
        {
            // The items are copied before Clear so that the returned array still holds them
            // afterwards.
            var removedItems = collection.ToArray();
            collection.Clear();
            return removedItems;
        }

        /// <summary>
        /// Executes the specified action for each of the elements in the sequence.
        /// </summary>
        /// <typeparam name="T">
        /// The type of elements in the enumerable sequence.
        /// </typeparam>
        /// <param name="sequence">
        /// The sequence of items to sequence through.
        /// </param>
        /// <param name="action">
        /// The <see cref="Action"/> to execute for each item in the sequence.
        /// </param>
        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            foreach (var item in sequence)
            {
                action(item);
            }
        }

        /// <summary>
        /// Executes the specified action for each of the key-value pairs in the sequence.
        /// </summary>
        /// <typeparam name="TKey">
        /// The type of the key in <see cref="KeyValuePair{TKey,TValue}"/>.
        /// </typeparam>
        /// <typeparam name="TValue">
        /// The type of the value in <see cref="KeyValuePair{TKey,TValue}"/>.
        /// </typeparam>
        /// <param name="sequence">
        /// The sequence of key-value pairs to sequence through.
        /// </param>
        /// <param name="action">
        /// The <see cref="Action"/> to execute for each key-value pair in the sequence.
        /// </param>
        public static void ForEach<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> sequence, Action<TKey, TValue> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            foreach (var item in sequence)
            {
                action(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Executes the specified action for each of the <see cref="Tuple{T1}"/> in the sequence.
        /// </summary>
        /// <typeparam name="T1">
        /// The type of the first (and only) item in <see cref="Tuple{T1}"/>.
        /// </typeparam>
        /// <param name="sequence">
        /// The sequence of <see cref="Tuple{T1}"/> to sequence through.
        /// </param>
        /// <param name="action">
        /// The <see cref="Action"/> to execute for each item in the sequence.
        /// </param>
        public static void ForEach<T1>(this IEnumerable<Tuple<T1>> sequence, Action<T1> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            foreach (var item in sequence)
            {
                action(item.Item1);
            }
        }

        /// <summary>
        /// Executes the specified action for each of the <see cref="Tuple{T1, T2}"/> in the sequence.
        /// </summary>
        /// <typeparam name="T1">
        /// The type of the first item in <see cref="Tuple{T1, T2}"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The type of the second item in <see cref="Tuple{T1, T2}"/>.
        /// </typeparam>
        /// <param name="sequence">
        /// The sequence of <see cref="Tuple{T1, T2}"/> to sequence through.
        /// </param>
        /// <param name="action">
        /// The <see cref="Action"/> to execute for each item in the sequence.
        /// </param>
        public static void ForEach<T1, T2>(this IEnumerable<Tuple<T1, T2>> sequence, Action<T1, T2> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            foreach (var item in sequence)
            {
                action(item.Item1, item.Item2);
            }
        }

        /// <summary>
        /// Executes the specified action for each of the <see cref="Tuple{T1, T2, T3}"/> in the sequence.
        /// </summary>
        /// <typeparam name="T1">
        /// The type of the first item in <see cref="Tuple{T1, T2, T3}"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The type of the second item in <see cref="Tuple{T1, T2, T3}"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The type of the third item in <see cref="Tuple{T1, T2, T3}"/>.
        /// </typeparam>
        /// <param name="sequence">
        /// The sequence of <see cref="Tuple{T1, T2, T3}"/> to sequence through.
        /// </param>
        /// <param name="action">
        /// The <see cref="Action"/> to execute for each item in the sequence.
        /// </param>
        public static void ForEach<T1, T2, T3>(this IEnumerable<Tuple<T1, T2, T3>> sequence, Action<T1, T2, T3> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            foreach (var item in sequence)
            {
                action(item.Item1, item.Item2, item.Item3);
            }
        }

        /// <summary>
        /// Executes the specified action for each of the <see cref="Tuple{T1, T2, T3, T4}"/> in the sequence.
        /// </summary>
        /// <typeparam name="T1">
        /// The type of the first item in <see cref="Tuple{T1, T2, T3, T4}"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The type of the second item in <see cref="Tuple{T1, T2, T3, T4}"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The type of the third item in <see cref="Tuple{T1, T2, T3, T4}"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The type of the fourth item in <see cref="Tuple{T1, T2, T3, T4}"/>.
        /// </typeparam>
        /// <param name="sequence">
        /// The sequence of <see cref="Tuple{T1, T2, T3, T4}"/> to sequence through.
        /// </param>
        /// <param name="action">
        /// The <see cref="Action"/> to execute for each item in the sequence.
        /// </param>
        public static void ForEach<T1, T2, T3, T4>(this IEnumerable<Tuple<T1, T2, T3, T4>> sequence, Action<T1, T2, T3, T4> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            foreach (var item in sequence)
            {
                action(item.Item1, item.Item2, item.Item3, item.Item4);
            }
        }

        /// <summary>
        /// Executes the specified action for each of the <see cref="Tuple{T1, T2, T3, T4, T5}"/> in the sequence.
        /// </summary>
        /// <typeparam name="T1">
        /// The type of the first item in <see cref="Tuple{T1, T2, T3, T4, T5}"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The type of the second item in <see cref="Tuple{T1, T2, T3, T4, T5}"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The type of the third item in <see cref="Tuple{T1, T2, T3, T4, T5}"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The type of the fourth item in <see cref="Tuple{T1, T2, T3, T4, T5}"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The type of the fifth item in <see cref="Tuple{T1, T2, T3, T4, T5}"/>.
        /// </typeparam>
        /// <param name="sequence">
        /// The sequence of <see cref="Tuple{T1, T2, T3, T4, T5}"/> to sequence through.
        /// </param>
        /// <param name="action">
        /// The <see cref="Action"/> to execute for each item in the sequence.
        /// </param>
        public static void ForEach<T1, T2, T3, T4, T5>(this IEnumerable<Tuple<T1, T2, T3, T4, T5>> sequence, Action<T1, T2, T3, T4, T5> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            foreach (var item in sequence)
            {
                action(item.Item1, item.Item2, item.Item3, item.Item4, item.Item5);
            }
        }

        /// <summary>
        /// Executes the specified action for each of the <see cref="Tuple{T1, T2, T3, T4, T5, T6}"/> in the sequence.
        /// </summary>
        /// <typeparam name="T1">
        /// The type of the first item in <see cref="Tuple{T1, T2, T3, T4, T5, T6}"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The type of the second item in <see cref="Tuple{T1, T2, T3, T4, T5, T6}"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The type of the third item in <see cref="Tuple{T1, T2, T3, T4, T5, T6}"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The type of the fourth item in <see cref="Tuple{T1, T2, T3, T4, T5, T6}"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The type of the fifth item in <see cref="Tuple{T1, T2, T3, T4, T5, T6}"/>.
        /// </typeparam>
        /// <typeparam name="T6">
        /// The type of the sixth item in <see cref="Tuple{T1, T2, T3, T4, T5, T6}"/>.
        /// </typeparam>
        /// <param name="sequence">
        /// The sequence of <see cref="Tuple{T1, T2, T3, T4, T5, T6}"/> to sequence through.
        /// </param>
        /// <param name="action">
        /// The <see cref="Action"/> to execute for each item in the sequence.
        /// </param>
        public static void ForEach<T1, T2, T3, T4, T5, T6>(this IEnumerable<Tuple<T1, T2, T3, T4, T5, T6>> sequence, Action<T1, T2, T3, T4, T5, T6> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            foreach (var item in sequence)
            {
                action(item.Item1, item.Item2, item.Item3, item.Item4, item.Item5, item.Item6);
            }
        }

        /// <summary>
        /// Executes the specified action for each of the <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7}"/> in the sequence.
        /// </summary>
        /// <typeparam name="T1">
        /// The type of the first item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7}"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The type of the second item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7}"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The type of the third item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7}"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The type of the fourth item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7}"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The type of the fifth item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7}"/>.
        /// </typeparam>
        /// <typeparam name="T6">
        /// The type of the sixth item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7}"/>.
        /// </typeparam>
        /// <typeparam name="T7">
        /// The type of the seventh item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7}"/>.
        /// </typeparam>
        /// <param name="sequence">
        /// The sequence of <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7}"/> to sequence through.
        /// </param>
        /// <param name="action">
        /// The <see cref="Action"/> to execute for each item in the sequence.
        /// </param>
        public static void ForEach<T1, T2, T3, T4, T5, T6, T7>(this IEnumerable<Tuple<T1, T2, T3, T4, T5, T6, T7>> sequence, Action<T1, T2, T3, T4, T5, T6, T7> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            foreach (var item in sequence)
            {
                action(item.Item1, item.Item2, item.Item3, item.Item4, item.Item5, item.Item6, item.Item7);
            }
        }

        /// <summary>
        /// Executes the specified action for each of the <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7, T8}"/> in the sequence.
        /// </summary>
        /// <typeparam name="T1">
        /// The type of the first item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7, T8}"/>.
        /// </typeparam>
        /// <typeparam name="T2">
        /// The type of the second item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7, T8}"/>.
        /// </typeparam>
        /// <typeparam name="T3">
        /// The type of the third item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7, T8}"/>.
        /// </typeparam>
        /// <typeparam name="T4">
        /// The type of the fourth item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7, T8}"/>.
        /// </typeparam>
        /// <typeparam name="T5">
        /// The type of the fifth item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7, T8}"/>.
        /// </typeparam>
        /// <typeparam name="T6">
        /// The type of the sixth item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7, T8}"/>.
        /// </typeparam>
        /// <typeparam name="T7">
        /// The type of the seventh item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7, T8}"/>.
        /// </typeparam>
        /// <typeparam name="T8">
        /// The type of the eighth item in <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7, T8}"/>.
        /// </typeparam>
        /// <param name="sequence">
        /// The sequence of <see cref="Tuple{T1, T2, T3, T4, T5, T6, T7, T8}"/> to sequence through.
        /// </param>
        /// <param name="action">
        /// The <see cref="Action"/> to execute for each item in the sequence.
        /// </param>
        public static void ForEach<T1, T2, T3, T4, T5, T6, T7, T8>(this IEnumerable<Tuple<T1, T2, T3, T4, T5, T6, T7, T8>> sequence, Action<T1, T2, T3, T4, T5, T6, T7, T8> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            foreach (var item in sequence)
            {
                // For an eight-item tuple, the eighth value is held in Rest.
                action(item.Item1, item.Item2, item.Item3, item.Item4, item.Item5, item.Item6, item.Item7, item.Rest);
            }
        }

        /// <summary>
        /// Determines whether the two specified values are near each other.
        /// </summary>
        /// <param name="value1">
        /// The value1.
        /// </param>
        /// <param name="value2">
        /// The value2.
        /// </param>
        /// <param name="allowedErrorInUnitsInLastPlace">
        /// The allowed error in units in last place (0=must be identical, 10 is more than general enough).
        /// </param>
        /// <returns>
        /// <c>true</c> if the two specified values are near each other; otherwise <c>false</c>.
        /// </returns>
        public static bool Near(this float value1, float value2, int allowedErrorInUnitsInLastPlace = 10)
        {
            // Value and Bits share the same storage, so this reads the raw IEEE 754 bit pattern of
            // the float rather than converting the number. For floats of the same sign, the
            // integer patterns are ordered like the values, and neighbouring floats differ by
            // exactly one. For example, 1.0f is 0x3F800000 and the next float above it is
            // 0x3F800001.
            var firstValue = new SingleBits(value1).Bits;
            // A negative float has the sign bit set, so its pattern is a negative int whose
            // magnitude grows the wrong way. Subtracting it from int.MinValue flips it into
            // two's-complement order, so all floats lie on one increasing integer line. For
            // example, -0.0f has the pattern int.MinValue and maps to 0, the same as +0.0f, so the
            // two zeros compare as near.
            if (firstValue < 0)
            {
                // When one of the values is negative and the other positive,
                // these values are so far apart that we don't need to do the checks.
                firstValue = int.MinValue - firstValue;
            }

            var secondValue = new SingleBits(value2).Bits;
            if (secondValue < 0)
            {
                // When one of the values is negative and the other positive,
                // these values are so far apart that we don't need to do the checks.
                secondValue = int.MinValue - secondValue;
            }

            // So now, both values are positive or negative.

            var difference = firstValue - secondValue;

            // Math.Abs(int.MinValue) throws OverflowException, so that one difference is excluded
            // before taking the absolute value. The comparison is strict, so the distance in units
            // in the last place must be below the allowance. With the default of 10, values up to
            // 9 representable floats apart are near; identical values are near whatever the allowance.
            return difference == 0 || (difference > int.MinValue && Math.Abs(difference) < allowedErrorInUnitsInLastPlace);
        }

        /// <summary>
        /// Determines whether the two specified values are near each other.
        /// </summary>
        /// <param name="value1">
        /// The value1.
        /// </param>
        /// <param name="value2">
        /// The value2.
        /// </param>
        /// <param name="allowedErrorInUnitsInLastPlace">
        /// The allowed error in units in last place (0=must be identical, 10 is more than general enough).
        /// </param>
        /// <returns>
        /// <c>true</c> if the two specified values are near each other; otherwise <c>false</c>.
        /// </returns>
        public static bool Near(this double value1, double value2, int allowedErrorInUnitsInLastPlace = 10)
        {
            // This is the same bit-pattern technique as the float overload, with the 64-bit
            // layout. Neighbouring doubles differ by one in Bits.
            var firstValue = new DoubleBits(value1).Bits;
            // This maps negative doubles onto the same increasing integer line as positive ones.
            // -0.0 maps to 0 and so matches +0.0.
            if (firstValue < 0)
            {
                // When one of the values is negative and the other positive,
                // these values are so far apart that we don't need to do the checks.
                firstValue = long.MinValue - firstValue;
            }

            var secondValue = new DoubleBits(value2).Bits;
            if (secondValue < 0)
            {
                // When one of the values is negative and the other positive,
                // these values are so far apart that we don't need to do the checks.
                secondValue = long.MinValue - secondValue;
            }

            // So now, both values are positive or negative.

            var difference = firstValue - secondValue;

            // Math.Abs(long.MinValue) would throw, so that difference is ruled out first. The
            // distance must be strictly less than the allowance, unless the values are identical.
            return difference == 0 || (difference > long.MinValue && Math.Abs(difference) < allowedErrorInUnitsInLastPlace);
        }

        #region Methods

        /// <summary>
        /// Raises the delegate from sender with empty event arguments.
        /// </summary>
        /// <param name="eventHandler">
        /// The delegate to raise.
        /// </param>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        public static void Raise(this EventHandler eventHandler, object sender)
        {
            RaiseExtensions.Raise(eventHandler, sender, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the delegate from sender with specified event arguments.
        /// </summary>
        /// <typeparam name="TEventArgs">
        /// The event arguments type.
        /// </typeparam>
        /// <param name="eventHandler">
        /// The delegate to raise.
        /// </param>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="eventArgsFactory">
        /// The method to get the event arguments.
        /// </param>
        public static void Raise<TEventArgs>(this EventHandler<TEventArgs> eventHandler, object sender, Func<TEventArgs> eventArgsFactory) where TEventArgs : EventArgs
        {
            // The factory is checked even when no handler is attached. The event args are only
            // created when there is a handler to receive them.
            if (eventArgsFactory == null)
            {
                throw new ArgumentNullException("eventArgsFactory");
            }

            if (eventHandler != null)
            {
                eventHandler(sender, eventArgsFactory());
            }
        }
        #endregion

        #region Methods - Read only interface conversion methods

        /// <summary>
        /// Wraps the specified <see cref="IList{T}"/> in a <see cref="ReadOnlyCollection{T}"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the elements of the collection.
        /// </typeparam>
        /// <param name="collection">
        /// The <see cref="IList{T}"/> instance to wrap.
        /// </param>
        /// <returns>
        /// A <see cref="ReadOnlyCollection{T}"/> instance that wraps the specified <see cref="IList{T}"/>.
        /// </returns>
        public static ReadOnlyCollection<T> AsReadOnly<T>(this IList<T> collection)
        {
            // This wraps the list without copying it, so later changes to the list show through
            // the wrapper.
            return new ReadOnlyCollection<T>(collection);
        }

        /// <summary>
        /// Wraps the specified <see cref="ObservableCollection{T}"/> in a <see cref="ReadOnlyObservableCollection{T}"/>.
        /// </summary>
        /// <typeparam name="T">
        /// The type of the elements of the collection.
        /// </typeparam>
        /// <param name="collection">
        /// The <see cref="ObservableCollection{T}"/> instance to wrap.
        /// </param>
        /// <returns>
        /// A <see cref="ReadOnlyObservableCollection{T}"/> instance that wraps the specified <see cref="ObservableCollection{T}"/>.
        /// </returns>
        public static ReadOnlyObservableCollection<T> AsReadOnly<T>(this ObservableCollection<T> collection)
        {
            // The wrapper forwards the collection's change notifications and reflects its current
            // contents.
            return new ReadOnlyObservableCollection<T>(collection);
        }

        /// <summary>
        /// Wraps the specified <see cref="IDictionary{TKey,TValue}"/> in a <see cref="ReadOnlyDictionary{TKey,TValue}"/>.
        /// </summary>
        /// <param name="instance">The instance to wrap.</param>
        /// <returns>A <see cref="ReadOnlyDictionary{TKey,TValue}"/> instance that wraps the specified <see cref="IDictionary{TKey,TValue}"/>.</returns>
        public static ReadOnlyDictionary<TKey, TValue> AsReadOnly<TKey, TValue>(this IDictionary<TKey, TValue> instance)
        {
            // This is a view over the dictionary, not a copy.
            return new ReadOnlyDictionary<TKey, TValue>(instance);
        }

        /// <summary>
        /// Wraps the specified <see cref="ISet{T}"/> in a <see cref="ReadOnlySet{T}"/>.
        /// </summary>
        /// <param name="instance">The instance to wrap.</param>
        /// <returns>A <see cref="ReadOnlySet{T}"/> instance that wraps the specified <see cref="ISet{T}"/>.</returns>
        public static ReadOnlySet<T> AsReadOnly<T>(this ISet<T> instance)
        {
            // This is a view over the set, not a copy.
            return new ReadOnlySet<T>(instance);
        }

        #endregion
    }
}
