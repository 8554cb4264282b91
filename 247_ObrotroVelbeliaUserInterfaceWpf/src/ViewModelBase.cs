/*
 * Base class for view models that keep their values in a property bag and raise the bag's change
 * notifications as this object's PropertyChanged events. Getters and setters reach the bag by
 * explicit name, by caller member name or by a property expression. Dispatch runs a delegate on
 * the dispatcher of the thread that constructed the view model, and waits for it when called from
 * another thread.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using CIT = Obrotro.Collections;

namespace Obrotro.Velbelia.UserInterface.Wpf
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected ViewModelBase()
		{
			this.PropertyBag = new CIT.PropertyBag();
			this.PropertyBag.PropertyChanged += this.OnPropertyChanged;
            this.Dispatcher = Dispatcher.CurrentDispatcher;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			this.OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// Copying the handler to a local avoids a race with unsubscription between the null
			// check and the call. The sender is always reported as this view model, not the bag.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		protected bool Set<T>(string name, T value)
		{
			return this.PropertyBag.Set<T>(name, value);
		}
		protected bool Set<T>(T value, [CallerMemberName] string name = null)
		{
			return this.PropertyBag.Set<T>(name, value);
		}

		public bool Set<T>(Expression<Func<T>> expr, T value)
		{
			return this.PropertyBag.Set(expr, value);
		}

		protected T Get<T>([CallerMemberName] string name = null)
		{
			return this.PropertyBag.Get<T>(name);
		}
		public T Get<T>(Expression<Func<T>> expr)
		{
			return this.PropertyBag.Get(expr);
		}

		protected object Dispatch(Delegate deleg, params object[] args)
		{
			if (!this.Dispatcher.CheckAccess())
			{
				return this.Dispatcher.Invoke(deleg, args);
			}
			else
			{
				return deleg.DynamicInvoke(args);
			}
		}

		protected CIT.PropertyBag PropertyBag { get; private set; }
        protected Dispatcher Dispatcher { get; private set; }
	}
}
