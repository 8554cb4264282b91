using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Obrotro.Collections
{
    /// <summary>
    ///     Provides an incredibly flexible class for storing properties.
    /// </summary>
    /// <remarks>
    ///     The PropertyBag allows storage of any object type, identified by a string name, as well as a method for
    ///     duplication. Unlike typical .NET objects, the properties are fully dynamic, and any can be
    ///     added to the PropertyBag at runtime, independent of compilation.
    ///     
    ///     Between calls to <see cref="EnterInitializationPhase"/> and <see cref="LeaveInitializationPhase"/>,
    ///     no <see cref="INotifyPropertyChanged.PropertyChanged"/> notifications will be sent until
    ///     <see cref="LeaveInitializationPhase"/> is called.
    /// 
    ///     Access to the stored values is synchronized. Outside of the initialization phase, values may only be set
    ///     on the thread whose <see cref="Dispatcher"/> created this instance.
    /// </remarks>
    /// <threadsafety static="true" instance="true"/>
    public sealed class PropertyBag : INotifyPropertyChanged
    {
        /// <summary>Backing store for <see cref="INotifyPropertyChanged.PropertyChanged"/>.</summary>
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>The dispatcher on which this object was created.</summary>
        private readonly Dispatcher _dispatcher;
        /// <summary>If true, then marshaling calls have not yet been sent.</summary>
        /// <remarks>Protected by locks on <see cref="_sync"/>.</remarks>
        private bool _initializationPhase;

        /// <summary>Backing store for the <see cref="PropertyBag"/>.</summary>
        private readonly PropertyCollection _propertyCollection = new PropertyCollection();
        /// <summary>
        ///     The list of properties that have changed, but not been marshaled,
        ///     since <see cref="EnterInitializationPhase"/>.
        /// </summary>
        /// <remarks>
        ///     A <see cref="List{T}"/> is used to guarantee that the properties are sent in the same order,
        ///     which is a reasonable guarantee.
        /// </remarks>
        ///<remarks>Protected by locks on <see cref="_sync"/>.</remarks>
        private readonly List<string> _pendingChanges = new List<string>();

        /// <summary>Synchronization for <see cref="_propertyCollection"/>, <see cref="_pendingChanges"/>, and <see cref="_initializationPhase"/>.</summary>
        private readonly object _sync = new object();
        /// <summary>Unique ID for this instance.</summary>
        private readonly Guid _guid = Guid.NewGuid();

        /// <summary>Creates a new PropertyBag that is associated to the current thread's Dispatcher.</summary>
        public PropertyBag()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        ///     Enters the initialization phase where no notifications are fired.
        /// </summary>
        /// <remarks>
        ///     A <see cref="PropertyBag"/> that is in the initialization phase will not fire the
        ///     <see cref="INotifyPropertyChanged.PropertyChanged"/> event until
        ///     <see cref="LeaveInitializationPhase"/> is called,
        ///     and when called, will raise them in the same order that <see cref="PropertyChanged"/> was mutated.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        ///     <list type="bullet">
        ///         <item>Called when it has already been called.</item>
        ///         <item>Called on a different thread than that this instance was created on.</item>
        ///     </list>
        /// </exception>
        public void EnterInitializationPhase()
        {
            // Only the creating thread may open the initialization phase, because while the phase
            // is open Set skips its own thread check.
            if (Dispatcher.CurrentDispatcher != _dispatcher)
            {
                throw new InvalidOperationException("Called PropertyBag.EnterInitializationPhase on the wrong thread");
            }

            // Phases do not nest. A second call throws instead of counting, so each Enter needs
            // exactly one matching Leave.
            if (_initializationPhase)
            {
                throw new InvalidOperationException("Called PropertyBag.EnterInitializationPhase when already initializing");
            }

            _initializationPhase = true;
        }

        /// <summary>
        ///     Leaves the initialization phase, causing all delayed notifications to fire.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        ///     <list type="bullet">
        ///         <item>Called when <see cref="EnterInitializationPhase"/> has not been previously called.</item>
        ///         <item>Called on a different thread than that this instance was created on.</item>
        ///     </list>
        /// </exception>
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

            // The flag is cleared before the pending list is flushed. If it were cleared
            // afterwards, OnPropertyChanged would only re-queue each name and nothing would ever
            // fire. Cleared under _sync, so no other thread queues a name once the loop starts.
            lock (_sync)
            {
                _initializationPhase = false;
            }
            try
            {
                // This loop runs outside the _sync lock; with the flag cleared, other threads no
                // longer add to _pendingChanges while it runs.
                foreach (string name in _pendingChanges)
                {
                    OnPropertyChanged(name);
                }
            }
            finally
            {
                // The queue is emptied even when a handler throws, so the remaining notifications
                // are dropped and never fired late.
                _pendingChanges.Clear();
            }
        }

        /// <summary>
        ///     Sets the specified property in this PropertyBag.
        /// </summary>
        /// <typeparam name="T">The type of the new value.</typeparam>
        /// <param name="name">The name to set the value to.</param>
        /// <param name="value">The value that <paramref name="name"/> will be set to in the PropertyBag.</param>
        /// <remarks>
        ///     This will compare <paramref name="value"/> to any existing value with this <paramref name="name"/>; if it matches
        ///     then no notifications will occur. If not, then the property is updated to the specified <paramref name="value"/>
        ///     and the <see cref="PropertyChanged"/> event is raised with the specified <paramref name="name"/>.
        ///     However, if the bag is currently in the InitializationPhase, the notification is delayed until the PropertyBag leaves
        ///     that phase.
        /// </remarks>
        /// <exception cref="InvalidOperationException">
        ///     <see cref="Dispatcher.CurrentDispatcher"/> is not the <see cref="Dispatcher"/> on which this object was created.
        /// </exception>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is null.</exception>
        /// <exception cref="InvalidCastException">The stored value is not of type <typeparamref name="T"/> and cannot be cast.</exception>
        public bool Set<T>(string name, T value)
        {
            // During the initialization phase any thread may call Set. Outside it, only the thread
            // whose dispatcher created the bag may.
            if (!_initializationPhase && Dispatcher.CurrentDispatcher != _dispatcher)
            {
                throw new InvalidOperationException("Called PropertyBag.Set on the wrong thread");
            }

            lock (_sync)
            {
                // The comparison reads through Get, so a missing key, a stored null and default(T)
                // all count as equal. Setting 0 on an unset int property therefore returns false
                // and raises no event.
                var originalValue = Get<T>(name);
                if (Equals(value, originalValue))
                {
                    return false;
                }
                // A value whose stored form is a different type than the T used later makes Get
                // throw InvalidCastException.
                _propertyCollection[name] = value;
            }

            // The notification is raised after the lock is released, so handlers can read the bag
            // without deadlocking.
            OnPropertyChanged(name);

            return true;
        }

        /// <summary>
        ///     Sets a value in this <see cref="PropertyBag"/>.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="expr">An expression referring to the property to locate.</param>
        /// <param name="value">The value to assign to the property.</param>
        /// <seealso cref="Set{T}(string,T)"/>
        /// <returns>True if the value has been changed.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
            Justification = "It's just the way that Expressions work")]
        public bool Set<T>(Expression<Func<T>> expr, T value)
        {
            return Set(TypeInspection.NameOf(expr), value);
        }

        /// <summary>
        ///     Gets the specified element from the PropertyBag
        /// </summary>
        /// <typeparam name="T">The <see cref="Type"/> of the property.</typeparam>
        /// <param name="name">The name of the property to retreive from the bag.</param>
        /// <returns>The specified value, or a default.</returns>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter",
            Justification = "There is no way to specify this with a type parameter, " +
                            "and leaving it up to the caller to cast makes handling value types problematic")]
        public T Get<T>(string name)
        {
            T value;
            lock (_sync)
            {
                // PropertyCollection derives from Hashtable, so a missing key yields null here
                // instead of throwing.
                var v = _propertyCollection[name];
                // If the value is null, this is an optimization to set us to the default
                // This prevents a large number of nulls from being stored in the PropertyBag,
                // by replacing them with purely the default.
                if (v == null)
                {
                    // Missing and null entries both map to default(T). For example, Get<int> on an
                    // unknown name returns 0.
                    v = default(T);
                }
                // This unboxing cast needs the exact stored type. A boxed int read as long throws
                // InvalidCastException.
                value = (T) v;
            }

            return value;
        }

        /// <summary>
        ///     Retreives a value from this <see cref="PropertyBag"/>.
        /// </summary>
        /// <typeparam name="T">The type of the value to retreive.</typeparam>
        /// <param name="expr">An expression referring to the property to retreive.</param>
        /// <returns>The property that was retreived.</returns>
        /// <see cref="Get{T}(string)"/>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures",
            Justification = "It's just the way that Expressions work")]
        public T Get<T>(Expression<Func<T>> expr)
        {
            // name is the property's name, so we can lookup normally
            return Get<T>(TypeInspection.NameOf(expr));
        }

        /// <summary>
        ///     Makes this instance of the <see cref="PropertyBag"/> have the exact same values as the specified one.
        /// </summary>
        /// <param name="other">The <see cref="PropertyBag"/> to copy from.</param>
        /// <remarks>
        ///     This operation will mutate this instance to match <paramref name="other"/>. If two
        ///     values are the same instance, or both are default values, then their value in the <see cref="PropertyBag"/> will not be changed.
        /// 
        ///     Similarly, it will reset any unique items in this instance that are not in <paramref name="other"/> to their default.
        ///     These mutations are always done in one pass, so will only result in a single <see cref="INotifyPropertyChanged"/>
        ///     event per <see cref="PropertyBag"/> element that is updated, and may be delayed if
        ///     <see cref="EnterInitializationPhase"/> has been called.
        /// </remarks>
        public void Duplicate(PropertyBag other)
        {
            // This ordering scheme always runs locks in the same direction,
            // preventing cross-locking on the other PropertyBag
            if (_guid.CompareTo(other._guid) < 0)
            {
                // The two locks are always taken in Guid order, so two bags duplicating each other
                // at the same time acquire them in the same sequence and cannot deadlock.
                // Duplicating a bag into itself takes the same lock twice, which the Monitor
                // allows because it is re-entrant.
                lock(_sync)
                lock(other._sync)
                {
                    // Notifications raised inside DuplicateInternal fire while both locks are
                    // held.
                    DuplicateInternal(other);
                }
            }
            else
            {
                lock(other._sync)
                lock(_sync)
                {
                    DuplicateInternal(other);
                }
            }
        }

        /// <summary>
        ///     Internal implementation of the <see cref="Duplicate(Obrotro.Collections.PropertyBag)"/> method.
        /// </summary>
        /// <remarks>Caller must use proper locking, this method does not do it.</remarks>
        private void DuplicateInternal(PropertyBag other)
        {
            // thisKeys and thatKeys are lazy views over the live key collections. The first loop
            // calls ToList so it can write to _propertyCollection while iterating.
            var thisKeys = _propertyCollection.Keys.Cast<string>();
            var thatKeys = other._propertyCollection.Keys.Cast<string>();

            // Keys that are in this but not that
            foreach (var key in thisKeys.Except(thatKeys).ToList())
            {
                // Keys missing from the other bag are kept with a null value, not removed, so they
                // still count toward this bag's key set.
                object oldValue = _propertyCollection[key];
                if (!IsDefault(oldValue))
                {
                    // The event fires only when the old value was not already a default, which
                    // matches the rule Set uses for equality.
                    _propertyCollection[key] = null; // This will be converted to default
                    OnPropertyChanged(key);
                }
            }

            // Keys in that
            foreach (var key in thatKeys)
            {
                // Values are compared by reference or both-default, not with Equals. Two equal
                // boxed values, such as two boxed 5s, are seen as a change and copied with a
                // notification.
                if (!AreEqual(other._propertyCollection[key], _propertyCollection[key]))
                {
                    // The other bag's object is copied by reference, so both bags then hold the
                    // same instance.
                    _propertyCollection[key] = other._propertyCollection[key];
                    OnPropertyChanged(key);
                }
            }
        }

        /// <summary>
        ///     Compares two values for equality.
        /// </summary>
        /// <param name="left">A property from one <see cref="PropertyBag"/>.</param>
        /// <param name="right">The property from another <see cref="PropertyBag"/>.</param>
        /// <returns>
        ///     True if the two values are the same instance, or if both are default values.
        /// </returns>
        private static bool AreEqual(object left, object right)
        {
            // For boxed value types this is a reference comparison, so only the same box or
            // both-default counts as equal.
            if (left == right)
            {
                return true;
            }

            return IsDefault(left) && IsDefault(right);
        }

        /// <summary>
        ///     Determines if an object is the default value for its type.
        /// </summary>
        /// <param name="o">The object to compare.</param>
        /// <returns>True if and only if the object is a default value.</returns>
        private static bool IsDefault(object o)
        {
            if (o == null)
            {
                return true;
            }

            var type = o.GetType();
            // A non-null reference-type value is never treated as a default.
            if (!type.IsValueType)
            {
                return false;
            }
            // A new instance is created on every call to build the zero value for the comparison.
            // This requires the runtime type to be a value type.
            return o.Equals(Activator.CreateInstance(type));
        }

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        ///     Fires when a property value changes.
        /// </summary>
        /// <remarks>
        ///     This event will be delayed if <see cref="EnterInitializationPhase"/> has been called.
        /// </remarks>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // The Synchronized attribute locks on this instance, not on _sync, so subscribing
            // never waits on the value lock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _propertyChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _propertyChanged -= value;
            }
        }

        /// <summary>Sends a PropertyChanged notification.</summary>
        /// <param name="name">The name of the Property.</param>
        /// <remarks>Internal only; external calling requires that the name is provided.</remarks>
        private void OnPropertyChanged(string name)
        {
            // A name that is already pending moves to the end, so each name fires once, in the
            // order of its latest change.
            lock (_sync)
            {
                if (_initializationPhase)
                {
                    // Changed under _sync, since other threads may call Set during the phase.
                    _pendingChanges.Remove(name);
                    _pendingChanges.Add(name);
                    return;
                }
            }

            if (_propertyChanged!=null)
            {
                // Handlers run synchronously on the caller's thread. During the phase that may not
                // be the dispatcher thread.
                _propertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion
    }
}
