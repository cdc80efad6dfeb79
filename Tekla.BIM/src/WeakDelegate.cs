/*
 * Holds event subscribers through weak references to their targets, so subscribing does not keep a
 * target alive. Each node stores a weak target and a MethodInfo, and next links it to the rest of
 * the list. Add prepends a new head, and Remove copies the nodes before the match while sharing
 * the nodes after it, so neither call alters a node already in a list. Invocation walks from the
 * head and skips an instance method whose target has been collected. The typed subclasses add +
 * and - operators, so a field can be used like an event's delegate field.
 */
using System;
using System.Collections;
using System.Reflection;

namespace Tekla
{
    public class WeakDelegate : IEnumerable
    {
        private WeakReference targetReference;
        private WeakDelegate next;

        #region Constructor

        /// <summary>
        /// Returns null rather than binding an instance method to a collected target; with
        /// throwOnBindFailure false, a signature that cannot bind also gives null instead of an
        /// exception.
        /// </summary>
        public static Delegate CreateDelegate(Type type, object target, MethodInfo method)
        {
            if (target != null || method.IsStatic) return Delegate.CreateDelegate(type, target, method, false);
            else return null;
        }

        #endregion Constructor

        #region IEnumerable

        IEnumerator IEnumerable.GetEnumerator()
        {
            for (var current = this; current != null; current = current.next)
            {
                yield return current;
            }
        }

        #endregion IEnumerable

        #region DynamicInvoke

        public object DynamicInvoke(params object[] parameters)
        {
            object result = null;
            // Nodes run head first and only the last result is kept. For A→B→C where B's target
            // was collected, A and C run and C's result is returned; null is returned if none ran.
            foreach (WeakDelegate weakDelegate in this)
            {
                object o = weakDelegate.Target;
                MethodInfo method = weakDelegate.Method;
                if (o != null || method.IsStatic) result = method.Invoke(o, parameters);
            }
            return result;
        }

        #endregion DynamicInvoke

        #region Comparers

        public override bool Equals(object obj)
        {
            // Compares only this node, not the chain after it, and compares targets by reference.
            return obj is WeakDelegate && ((WeakDelegate)obj).Target == Target && ((WeakDelegate)obj).Method == Method;
        }
        public override int GetHashCode()
        {
            object target = Target;
            if (target == null) return Method.GetHashCode();
            else return Method.GetHashCode() + target.GetHashCode();
        }

        public static bool operator ==(WeakDelegate a, WeakDelegate b)
        {
            // object.Equals settles null operands before calling the override, so comparing a null
            // list does not throw.
            return Equals(a, b);
        }
        public static bool operator !=(WeakDelegate a, WeakDelegate b)
        {
            return !Equals(a, b);
        }

        #endregion Comparers

        public override string ToString()
        {
            return Method.ToString();
        }

        #region Event Wiring

        protected static TDelegate Add<TDelegate>(TDelegate weakDelegate, Delegate strongDelegate) where TDelegate : WeakDelegate, new()
        {
            // A null handler leaves the list unchanged, so adding null to a null list yields null.
            if (strongDelegate == null) return weakDelegate;

            var newWeakDelegate = new TDelegate();
            newWeakDelegate.Target = strongDelegate.Target;
            newWeakDelegate.Method = strongDelegate.Method;
            // The new node shares the existing list behind it, so the handler added last is
            // invoked first.
            newWeakDelegate.next = weakDelegate;
            return newWeakDelegate;
        }

        protected static TDelegate Remove<TDelegate>(TDelegate weakDelegate, Delegate strongDelegate) where TDelegate : WeakDelegate, new()
        {
            if (weakDelegate != null && strongDelegate != null)
            {
                // Only the first match from the head is removed, so a handler added twice needs
                // two removals.
                var targetItem = weakDelegate.Find(strongDelegate);
                if (targetItem != null)
                {
                    TDelegate newWeakDelegate = targetItem.next as TDelegate;
                    TDelegate head = null, tail = null;
                    // Removing B from A→B→C copies A into A' whose next is C, and returns A'.
                    // Removing A returns B itself, because head is still null when the match is
                    // reached.
                    foreach (WeakDelegate source in weakDelegate)
                    {
                        if (source != targetItem)
                        {
                            TDelegate newItem = new TDelegate();
                            newItem.Target = source.Target;
                            newItem.Method = source.Method;
                            // Each copy first points at the shared remainder; appending the next
                            // copy redirects the previous tail to it.
                            newItem.next = newWeakDelegate;

                            if (tail == null) head = newItem; else tail.next = newItem;
                            tail = newItem;
                        }
                        else return head ?? newWeakDelegate;
                    }
                }
            }

            return weakDelegate;
        }

        private WeakDelegate Find(Delegate item)
        {
            foreach (WeakDelegate delegateItem in this)
            {
                if (delegateItem.Target == item.Target && delegateItem.Method == item.Method)
                    return delegateItem;
            }

            return null;
        }

        #endregion Event Wiring

        #region Properties

        public object Target
        {
            get
            {
                return (targetReference != null) ? targetReference.Target : null;
            }

            private set
            {
                // A WeakReference is created even for null, so a static method and a collected
                // target both read as null.
                targetReference = new WeakReference(value);
            }
        }

        public MethodInfo Method { get; private set; }

        #endregion Properties
    }

    public class WeakDelegate<TDelegate> : WeakDelegate where TDelegate : class
    {
        public static TDelegate CreateDelegate(object target, MethodInfo method)
        {
            return (CreateDelegate(typeof(TDelegate), target, method) as TDelegate);
        }
    }

    public sealed class WeakEventHandler : WeakDelegate<EventHandler>
    {
        public void Invoke(object sender, EventArgs e)
        {
            foreach (WeakDelegate item in this)
            {
                // A strong delegate is rebuilt only for this call, so the target stays collectable
                // between raises.
                EventHandler handler = CreateDelegate(item.Target, item.Method);
                if (handler != null)
                    handler(sender, e);
            }
        }

        public static WeakEventHandler operator +(WeakEventHandler weakDelegate, EventHandler strongDelegate)
        {
            // A null left operand gives a one-node list, so an unassigned field can be subscribed
            // with +=.
            return Add(weakDelegate, strongDelegate);
        }
        public static WeakEventHandler operator -(WeakEventHandler weakDelegate, EventHandler strongDelegate)
        {
            return Remove(weakDelegate, strongDelegate);
        }
    }

    public sealed class WeakEventHandler<TEventArgs> : WeakDelegate<EventHandler<TEventArgs>> where TEventArgs : EventArgs
    {
        public void Invoke(object sender, TEventArgs e)
        {
            foreach (WeakDelegate item in this)
            {
                var handler = CreateDelegate(item.Target, item.Method);
                if (handler != null)
                    handler(sender, e);
            }
        }

        /// <summary>
        /// Accepts any delegate; whether it fits is only checked when Invoke binds it, and a node
        /// that does not bind is skipped.
        /// </summary>
        public static WeakEventHandler<TEventArgs> operator +(WeakEventHandler<TEventArgs> weakDelegate, Delegate strongDelegate)
        {
            return Add(weakDelegate, strongDelegate);
        }
        public static WeakEventHandler<TEventArgs> operator -(WeakEventHandler<TEventArgs> weakDelegate, Delegate strongDelegate)
        {
            return Remove(weakDelegate, strongDelegate);
        }
    }
}
