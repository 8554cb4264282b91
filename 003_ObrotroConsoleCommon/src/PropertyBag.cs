/*
 * Stores named property values in a keyed table and raises PropertyChanged only when a stored
 * value really changes. An initialization phase holds notifications back and replays them, one per
 * name, when the phase ends. Duplicate copies another bag's values into this one under both bags'
 * locks, taken in a fixed order. ReflectionUtilities turns a lambda such as () => Name into the
 * string "Name", which the expression overloads of Get and Set use as the key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows.Threading;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// PropertyBag is an 'Extensions' style mechanism for storing property values.
    /// Prefer using this to implement the values of model properties rather than spreading dozens
    /// of private backing fields around your class.
    /// </summary>
    public sealed class PropertyBag : INotifyPropertyChanged
    {
        private readonly bool _requireSetsOnTheCreateThread;
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Issued by Interlocked.Increment on a shared counter, so each bag gets its own number;
        /// Duplicate uses it to pick the order in which it takes two bags' locks.
        /// </summary>
        private readonly int _guid;
        private bool _initializationPhase;
        private List<string> _pendingChanges;

        private static int _nextId;

        public PropertyBag() : this(true)
        {
        }

        public PropertyBag(bool requireSetsOnTheCreateThread)
        {
            _requireSetsOnTheCreateThread = requireSetsOnTheCreateThread;
            // CurrentDispatcher is the dispatcher of the thread running the constructor, so later
            // comparisons with it tell whether a call comes from the creating thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _guid = Interlocked.Increment(ref _nextId);
        }

        public void EnterInitializationPhase()
        {
            if (Dispatcher.CurrentDispatcher != _dispatcher)
            {
                throw new InvalidOperationException("Called PropertyBag.EnterInitializationPhase on the wrong thread");
            }

            if (_initializationPhase)
            {
                throw new InvalidOperationException("Called PropertyBag.EnterInitializationPhase when already initializing");
            }

            lock (_sync)
            {
                _initializationPhase = true;
                // A new list on each entry, so names left over from an earlier phase cannot reach
                // this phase's replay.
                _pendingChanges = new List<string>();
            }
        }

        public void LeaveInitializationPhase()
        {
            if (Dispatcher.CurrentDispatcher != _dispatcher)
            {
                throw new InvalidOperationException("Called PropertyBag.LeaveInitializationPhase on the wrong thread");
            }

            if (!_initializationPhase)
            {
                throw new InvalidOperationException("Called PropertyBag.LeaveInitializationPhase when not initializing");
            }
            
            lock (_sync)
            {
                // The flag is cleared before the replay, so OnPropertyChanged sends each name
                // straight to subscribers instead of putting it back on the list.
                _initializationPhase = false;
            }

            if (_pendingChanges != null)
            {
                try
                {
                    foreach (var changedProperty in _pendingChanges)
                    {
                        OnPropertyChanged(changedProperty);
                    }
                }
                finally
                {
                    // Cleared in finally, so if a handler throws, the names not yet sent are
                    // dropped rather than kept for a later phase.
                    _pendingChanges = null;
                }
            }
        }

        public bool Set<T>(string name, T value)
        {
            // The thread check is skipped for bags built with false and while the bag is
            // initializing.
            if (_requireSetsOnTheCreateThread && !_initializationPhase && Dispatcher.CurrentDispatcher != _dispatcher)
            {
                throw new InvalidOperationException("Called PropertyBag.Set on the wrong thread");
            }

            lock (_sync)
            {
                // A name that was never set reads as default(T), so setting 0 on a new int
                // property compares equal and returns false without any notification.
                var oldValue = Get<T>(name);
                
                if (AreEqual(value, oldValue))
                {
                    return false;
                }
                
                _propertyCollection[name] = value;
            }

            // Raised after the lock is released, so handlers that read the bag again run without
            // this lock held.
            OnPropertyChanged(name);
            return true;
        }

        public bool Set<T>(Expression<Func<T>> expression, T value)
        {
            var name = ReflectionUtilities.GetPropertyName(expression);
            return Set(name, value);
        }

        public T Get<T>(string name)
        {
            T result;
            lock (_sync)
            {
                // PropertyCollection returns null for a key it does not hold, and Duplicate stores
                // null for removed names; both become default(T).
                var unboxedResult = _propertyCollection[name];
                if (unboxedResult == null)
                {
                    unboxedResult = default(T);
                }

                // If the stored value was saved under a different type, this cast throws
                // InvalidCastException.
                result = (T)unboxedResult;
            }

            return result;
        }

        public T Get<T>(Expression<Func<T>> expression)
        {
            var name = ReflectionUtilities.GetPropertyName(expression);
            return Get<T>(name);
        }

        public void Duplicate(PropertyBag other)
        {
            // Duplicating each way can cause a deadlock so ensure we take the locks in order.
            if (_guid < other._guid)
            {
                lock (_sync)
                {
                    lock (other._sync)
                    {
                        DuplicateInternal(other);
                    }
                }
            }
            else
            {
                lock (other._sync)
                {
                    lock (_sync)
                    {
                        DuplicateInternal(other);
                    }
                }
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        private void DuplicateInternal(PropertyBag other)
        {
            var currentKeys = _propertyCollection.Keys.Cast<string>();
            // Taken as a list so the copy loop below does not re-read the other bag's keys.
            var otherKeys = other._propertyCollection.Keys.Cast<string>().ToList();

            // Materialised before the loop, so the loop writes to the table without also
            // enumerating it.
            var deletedProperties = currentKeys.Except(otherKeys).ToList();
            foreach (var deletedProperty in deletedProperties)
            {
                var value = _propertyCollection[deletedProperty];
                // A name missing from the other bag is set to null rather than removed, and it is
                // announced only if its old value was not already a default.
                if (!IsDefault(value))
                {
                    _propertyCollection[deletedProperty] = null;
                    OnPropertyChanged(deletedProperty);
                }
            }

            foreach (string key in otherKeys)
            {
                // Keys are compared with AreEqual, so a reference-type value that is a different
                // instance counts as a change even when its contents match.
                if (!AreEqual(other._propertyCollection[key], _propertyCollection[key]))
                {
                    _propertyCollection[key] = other._propertyCollection[key];
                    OnPropertyChanged(key);
                }
            }
        }

        private static bool AreEqual(object left, object right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
            {
                return false;
            }

            var type = left.GetType();
            if (type != right.GetType())
            {
                return false;
            }

            // Value types and strings compare by value, while every other reference type equals
            // only itself; boxed 5 and boxed 5 are equal, but two separate lists holding the same
            // items are not.
            if (type.IsValueType || type == typeof(string))
            {
                if (Equals(left, right))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsDefault(object o)
        {
            if (o == null)
            {
                return true;
            }

            var type = o.GetType();
            // A boxed 0 matches Activator.CreateInstance(typeof(int)) and reads as default, while
            // any non-null reference object reads as not default.
            return type.IsValueType && Equals(o, Activator.CreateInstance(type));
        }

        private readonly PropertyCollection _propertyCollection = new PropertyCollection();
        private readonly object _sync = new Object();

        private void OnPropertyChanged(string name)
        {
            lock (_sync)
            {
                if (_initializationPhase)
                {
                    // Removing and then adding keeps one entry per name, ordered by its latest
                    // change: changing A, B, then A leaves [B, A].
                    _pendingChanges.Remove(name);
                    _pendingChanges.Add(name);
                    return;
                }
            }

            var handler = Interlocked.CompareExchange(ref PropertyChanged, null, null);
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    public static class ReflectionUtilities
    {
        public static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            // Only a lambda whose body is a member access is accepted, such as () => Name; a
            // method call in the body throws.
            var body = property.Body as MemberExpression;
            if (body == null)
            {
                throw new NotSupportedException("GetPropertyName: Property not found");
            }

            return body.Member.Name;
        }

        public static string GetPropertyName<T>(Expression<Func<T, object>> property)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            var body = property.Body as MemberExpression;
            if (body == null)
            {
                // When a value-type property is returned as object, the compiler wraps the access
                // in a Convert node, so x => x.Count arrives as a UnaryExpression around x.Count.
                var unaryExpression = property.Body as UnaryExpression;
                if (unaryExpression == null)
                {
                    throw new NotSupportedException("GetPropertyName: Property not found");
                }

                body = unaryExpression.Operand as MemberExpression;
            }

            if (body == null)
            {
                throw new NotSupportedException("GetPropertyName: Property not found");
            }

            return body.Member.Name;
        }
    }
}
