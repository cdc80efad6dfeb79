/*
 * Null-checked raise helpers for the event delegate types used across the code: each raise method
 * calls the handler it extends only when that handler is not null, so an event with no subscribers
 * can be raised without a check at the call site. Property-change and progress raises reuse
 * argument objects from the shared static caches, so every raise for the same property name or
 * percentage passes the same instance. The expression-based overloads take both the property name
 * and the sender from a member-access lambda instead of a string.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using Tekla.BIM.Toolkit;

namespace Tekla
{
    static public class RaiseExtensions
    {
        /// <summary>
        /// One Reset argument is shared by every parameterless collection raise; it carries no
        /// items, so listeners must re-read the whole collection.
        /// </summary>
        private static readonly NotifyCollectionChangedEventArgs ResetArgs =
            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

        /// <summary>
        /// Caches progress arguments by percentage, each created with a null user state; entries
        /// stay cached for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<int, ProgressChangedEventArgs> ProgressChangedEventArgs =
            new ConcurrentDictionary<int, ProgressChangedEventArgs>();

        /// <summary>
        /// Caches property-change arguments by property name; ConcurrentDictionary lets several
        /// threads raise at once, and since a null key is not allowed, raising by a null name
        /// throws ArgumentNullException.
        /// </summary>
        private static readonly ConcurrentDictionary<string, PropertyChangedEventArgs> PropertyChangedEventArgs =
            new ConcurrentDictionary<string, PropertyChangedEventArgs>();

        static public void Raise(
            this EventHandler eventHandler,
            object sender,
            EventArgs e
        )
        {
            // The delegate arrives as a parameter copy, so the check and the call act on the same
            // instance even if the event's subscribers change in between.
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }

        static public void Raise(
            this EventHandler eventHandler,
            object sender,
            EventArgs<object> e
        )
        {
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }

        static public void Raise<TEventArgs>(
            this EventHandler<TEventArgs> eventHandler,
            object sender,
            TEventArgs e
            ) where TEventArgs : EventArgs
        {
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }

        static public void Raise(
            this WeakEventHandler eventHandler,
            object sender,
            EventArgs e
        )
        {
            if (eventHandler != null)
            {
                eventHandler.Invoke(sender, e);
            }
        }

        static public void Raise<TEventArgs>(
            this WeakEventHandler<TEventArgs> eventHandler,
            object sender,
            TEventArgs e
            ) where TEventArgs : EventArgs
        {
            if (eventHandler != null)
            {
                eventHandler.Invoke(sender, e);
            }
        }

        static public void Raise(
            this ProgressChangedEventHandler eventHandler,
            object sender,
            ProgressChangedEventArgs e
        )
        {
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }

        static public void Raise(
            this NotifyCollectionChangedEventHandler eventHandler,
            object sender
        )
        {
            if (eventHandler != null)
            {
                eventHandler(sender, ResetArgs);
            }
        }

        static public void RaiseItemAdded(
            this NotifyCollectionChangedEventHandler eventHandler,
            object sender,
            object item
        )
        {
            if (eventHandler != null)
            {
                eventHandler(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
            }
        }

        static public void RaiseItemsAdded(
            this NotifyCollectionChangedEventHandler eventHandler,
            object sender,
            IList items
        )
        {
            if (eventHandler != null)
            {
                eventHandler(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, items));
            }
        }

        static public void RaiseItemRemoved(
            this NotifyCollectionChangedEventHandler eventHandler,
            object sender,
            object item
        )
        {
            if (eventHandler != null)
            {
                // The item is wrapped in a one-element array so the list-based Remove constructor
                // is used, and listeners find it in OldItems.
                eventHandler(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, new object[] { item }));
            }
        }

        static public void RaiseItemsRemoved(
            this NotifyCollectionChangedEventHandler eventHandler,
            object sender,
            IList items
        )
        {
            if (eventHandler != null)
            {
                eventHandler(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, items));
            }
        }

        static public void Raise(
            this ProgressChangedEventHandler eventHandler,
            object sender,
            int progressPercentage
        )
        {
            if (eventHandler != null)
            {
                // Two raises at 50, for example, share one cached argument; GetOrAdd may run the
                // factory more than once under contention, but every caller gets the stored
                // instance.
                eventHandler(
                    sender,
                    RaiseExtensions.ProgressChangedEventArgs.GetOrAdd(
                        progressPercentage,
                        key =>
                            {
                                return new ProgressChangedEventArgs(key, null);
                            })
                );
            }
        }

        static public void Raise(
            this PropertyChangedEventHandler eventHandler,
            object sender,
            PropertyChangedEventArgs e
        )
        {
            if (eventHandler != null)
            {
                eventHandler(sender, e);
            }
        }

        static public void Raise(
            this PropertyChangedEventHandler eventHandler,
            object sender,
            string propertyName
        )
        {
            if (eventHandler != null)
            {
                // The same instance goes to every handler and every later raise for this name, so
                // handlers must not rely on receiving a fresh object.
                eventHandler(
                    sender,
                    RaiseExtensions.PropertyChangedEventArgs.GetOrAdd(
                        propertyName,
                        key => new PropertyChangedEventArgs(key)));
            }
        }

        /// <summary>
        /// Takes a lambda such as x =&gt; this.Name whose parameter is ignored; the sender is the
        /// constant the member is read from, and a null expression raises nothing.
        /// </summary>
        static public void Raise<TReturn>(
            this PropertyChangedEventHandler eventHandler,
            Expression<Func<object, TReturn>> function
            )
        {
            if (function == null)
            {
                return;
            }

            var memberExpression = function.Body as MemberExpression;

            // Only a plain member access passes; a method call or conversion body is rejected
            // before the handler is checked, so a bad lambda throws even with no subscribers.
            if (memberExpression == null)
            {
                throw new ArgumentException("body");
            }

            if (eventHandler != null)
            {
                // The member's target is cast to ConstantExpression, so it must be a captured
                // value such as this; a chain like this.A.B has a member expression there and the
                // cast throws InvalidCastException.
                eventHandler(((ConstantExpression)memberExpression.Expression).Value,
                        RaiseExtensions.PropertyChangedEventArgs.GetOrAdd(
                            memberExpression.Member.Name,
                            key => new PropertyChangedEventArgs(key)));
            }
        }

        /// <summary>
        /// Raises for the property named in <c>() =&gt; this.Name</c>; the captured object is the sender.
        /// </summary>
        static public void Raise<TReturn>(
            this PropertyChangedEventHandler eventHandler,
            Expression<Func<TReturn>> property
            )
        {
            var memberExpression = property.Body as MemberExpression;

            if (memberExpression == null)
            {
                throw new ArgumentException("body");
            }

            if (eventHandler != null)
            {
                // The name goes through the same string-keyed cache as the string overload, so
                // both pass identical argument objects for the same property.
                eventHandler(((ConstantExpression)memberExpression.Expression).Value,
                        RaiseExtensions.PropertyChangedEventArgs.GetOrAdd(
                            memberExpression.Member.Name,
                            key => new PropertyChangedEventArgs(key)));
            }
        }

        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        static public void VerifyPropertyName(
            this BindingSource source,
            string propertyName
            )
        {
            var property = TypeDescriptor.GetProperties(source)[propertyName];
        }
    }
}
