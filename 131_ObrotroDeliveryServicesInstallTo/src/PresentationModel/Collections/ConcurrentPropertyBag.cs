namespace Obrotro.DeliveryServices.Install.Tools.Shared.PresentationModel.Collections
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Threading;
	using System.Windows.Threading;

	/// <summary>
	///     Represents a collection of key/value pairs,
	///     the value can be any type and each key is of type string,
	///     thread-safe, and supports INotifyPropertyChanged.
	/// </summary>
	/// <remarks>
	///     This class uses PropertyCollection exposed by the ADO.NET framework.
	/// </remarks>
	public sealed class ConcurrentPropertyBag : INotifyPropertyChanged
	{
		#region Fields

		private readonly ReaderWriterLockSlim _lock;

		private readonly PropertyCollection _propertyCollection = new PropertyCollection();

		private readonly Guid _guid = Guid.NewGuid();

		private readonly List<string> _pendingNotices = new List<string>();

		private PropertyChangedEventHandler _propertyChanged;

		#endregion Fields

		#region Constructors

		/// <summary>
		///     Initializes a new instance of the ConcurrentPropertyBag class.
		///     The properties are tracked on the current main thread;
		///     it is expected to be used as either a static resource stored in Application class,
		///     or a data model resource stored in the main window.
		/// </summary>
		public ConcurrentPropertyBag()
		{
			Dispatcher = Dispatcher.CurrentDispatcher;
			_lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
		}

		#endregion Constructors

		#region Events

		/// <summary>
		///     Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler original;
				var current = _propertyChanged;

				// A lock-free swap; if another thread replaced the delegate between the read and
				// the exchange, the loop retries with the newer value.
				do
				{
					original = current;
					var updated = (PropertyChangedEventHandler)Delegate.Combine(original, value);
					current = Interlocked.CompareExchange(ref _propertyChanged, updated, original);
				}
				while (current != original);
			}

			remove
			{
				PropertyChangedEventHandler original;
				var current = _propertyChanged;

				do
				{
					original = current;
					var updated = (PropertyChangedEventHandler)Delegate.Remove(original, value);
					current = Interlocked.CompareExchange(ref _propertyChanged, updated, original);
				}
				while (current != original);
			}
		}

		#endregion Events

		#region Properties

		/// <summary>
		///     Gets the <see cref="Dispatcher" /> that holds the concurrency lock and tracks the states.
		/// </summary>
		public Dispatcher Dispatcher { get; private set; }

		#endregion Properties

		#region Public Methods

		/// <summary>
		///     Sets a value to the state.  Change notification fires only if the value was being changed.
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="name">Name of the value.  In case of double or triple linking, use .-notation like X.Y.Z.</param>
		/// <param name="value">Actual value.  Obviously this could be reference, value, or null.</param>
		/// <returns>True when the value changed; otherwise false.</returns>
		/// <example>
		///     It may set MyTabViewModel.Selection.Value with Set("MyTabViewModel.Selection.Value", "WinXP") if the dataflow is
		///     strict;
		///     <para />
		///     however, it can be resolved up to MyTabViewModel.Selection if the dataflow is loose for the state "Value" is
		///     unknown for the bindee.
		///     <para />
		///     The VM relation can be flat or tiered, depends on the implementation of the ViewModel.
		/// </example>
		public bool Set<T>(string name, T value)
		{
			var changed = false;

			// An upgradeable read lets the comparison run alongside plain readers and switches to
			// the write lock only when the value differs.
			_lock.EnterUpgradeableReadLock();
			try
			{
				// A missing key reads as default(T), so Set("X", 0) on an empty bag returns false,
				// stores nothing and raises no notice. A stored value of another type throws
				// InvalidCastException here.
				var record = (T)(_propertyCollection[name] ?? default(T));
				if (!Equals(value, record))
				{
					_lock.EnterWriteLock();
					try
					{
						_propertyCollection[name] = value;
						changed = true;
					}
					finally
					{
						_lock.ExitWriteLock();
					}
				}
			}
			finally
			{
				_lock.ExitUpgradeableReadLock();
			}

			// The notice is raised after every lock is released; a handler on this thread that
			// calls Get or Set would otherwise hit the non-recursive lock and throw.
			if (changed)
			{
				OnPropertyChanged(name);
			}

			return changed;
		}

		/// <summary>
		///     Sets a value to the state.  Change notification fires only if the value was being changed.
		/// </summary>
		/// <typeparam name="T">The inferred type of the specified value.</typeparam>
		/// <param name="expr">A lambda representing the property, such as vm => vm.Invoice.Qty.</param>
		/// <param name="value">Actual value.  Obviously this could be reference, value, or null.</param>
		/// <returns>True when the value changed; otherwise false.</returns>
		/// <example>
		///     Change expression interpretation;
		///     <para />
		///     eg. bag.Set(() => vm.SelectedItem.Value, "WinXP") is same as bag.Set("vm.SelectedItem.Value", "WinXP");
		///     <para />
		///     while the later might be flexible while the refactoring tools may not know it.
		/// </example>
		public bool Set<T>(Expression<Func<T>> expr, T value)
		{
			return Set(TypeInspection.NameOf(expr), value);
		}

		/// <summary>
		///     Gets a value from the state.
		///     <para />
		///     Value of type string would return string.Empty for missing name, while others would return default(T).
		/// </summary>
		/// <typeparam name="T">Type of the value.</typeparam>
		/// <param name="name">
		///     Name of the value; In case of double or triple linking, use .-notation.
		///     <para />
		///     Eg) X.Y.Z; Left-most part must be the root VM.
		/// </param>
		/// <returns>Actual value; Obviously this could be reference, value, or null with string type.</returns>
		public T Get<T>(string name)
		{
			object p;

			_lock.EnterReadLock();
			try
			{
				p = _propertyCollection[name];
			}
			finally
			{
				_lock.ExitReadLock();
			}

			if (p == null)
			{
				// A missing string key reads as string.Empty, but a key stored as null still reads
				// as null.
				if (typeof(T) == typeof(string))
				{
					if (!_propertyCollection.ContainsKey(name)) p = string.Empty;
				}
				else
				{
					p = default(T);
				}
			}

			return (T)p;
		}

		/// <summary>
		///     Gets a value from the state.
		/// </summary>
		/// <typeparam name="T">Inferred type of the expression.</typeparam>
		/// <param name="expr">A lambda representing the property, such as vm => vm.Invoice.Qty.</param>
		/// <returns>Actual value; Obviously this could be reference, value, or null with string type.</returns>
		public T Get<T>(Expression<Func<T>> expr)
		{
			return Get<T>(TypeInspection.NameOf(expr));
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		///     Duplicates other's states on this, where the stored values should be deeply cloneable.
		/// </summary>
		/// <param name="other">Known state.</param>
		public void Duplicate(ConcurrentPropertyBag other)
		{
			// No needs to be altered
			if (_guid.CompareTo(other._guid) == 0) return;

			// Locks are always taken in ascending guid order, so two bags duplicating each other
			// at once cannot each hold one lock and wait for the other.
			if (_guid.CompareTo(other._guid) < 0)
			{
				_lock.EnterWriteLock();
				other._lock.EnterReadLock();
			}
			else
			{
				other._lock.EnterReadLock();
				_lock.EnterWriteLock();
			}

			string[] changedNames;
			try
			{
				DuplicateInternal(other);
				changedNames = _pendingNotices.ToArray();
			}
			finally
			{
				_pendingNotices.Clear();
				other._lock.ExitReadLock();
				_lock.ExitWriteLock();
			}

			foreach (var name in changedNames)
			{
				OnPropertyChanged(name);
			}
		}

		private void DuplicateInternal(ConcurrentPropertyBag other)
		{
			if (_propertyCollection == other._propertyCollection)
			{
				return;
			}

			var currentKeys = _propertyCollection.Keys.Cast<string>();
			var knwonKeys = other._propertyCollection.Keys.Cast<string>();

			// ToList takes a snapshot of the keys because the loop below writes to this
			// collection.
			var nullableKeys = currentKeys.Except(knwonKeys).ToList();

			foreach (var name in nullableKeys)
			{
				var original = _propertyCollection[name];

				// Keys the other bag lacks are set to null rather than removed, and a notice is
				// raised only if the value was not already null or a value-type default.
				if (IsDefault(original) == false)
				{
					_propertyCollection[name] = null;

					_pendingNotices.Add(name);
				}
			}

			foreach (var name in knwonKeys)
			{
				if (AreEqual(other._propertyCollection[name], _propertyCollection[name]) == false)
				{
					_propertyCollection[name] = other._propertyCollection[name];

					_pendingNotices.Add(name);
				}
			}
		}

		private static bool AreEqual(object left, object right)
		{
			// Boxed value types compare by reference here, so two separately boxed 5s count as
			// unequal and are copied with a notice.
			if (left == right) return true;

			// A null and a boxed 0 count as equal, so neither is copied over the other.
			return IsDefault(left) && IsDefault(right);
		}

		private static bool IsDefault(object o)
		{
			if (o == null) return true;

			var type = o.GetType();

			// Only null and zero-valued value types such as 0, false or Guid.Empty are defaults;
			// an empty string is not.
			return type.IsValueType && Equals(o, Activator.CreateInstance(type));
		}

		private void OnPropertyChanged(string name)
		{
			var handler = _propertyChanged;
			if (handler == null) return;

			// Handlers always run on the dispatcher captured at construction; Invoke blocks the
			// calling thread until they finish.
			if (Dispatcher != Dispatcher.CurrentDispatcher)
			{
				Dispatcher.Invoke(new Action<string>(OnPropertyChanged), name);
			}
			else
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion Private Methods
	}
}
