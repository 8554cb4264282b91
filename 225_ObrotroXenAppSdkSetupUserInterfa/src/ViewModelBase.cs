/*
 * Stores view-model property values in a PropertyBag and re-raises the bag's change notifications
 * as this object's own PropertyChanged events. The constructor also keeps the dispatcher of the
 * thread that created the instance.
 */
namespace Obrotro.XenApp.SdkSetup.UserInterface
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Windows.Threading;

    public abstract class ViewModelBase : INotifyPropertyChanged 
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected ViewModelBase()
        {
            this.PropertyBag = new Obrotro.Collections.PropertyBag();
            // Bag notifications are routed through the virtual handler below, which raises them
            // with this view model as sender, not the bag.
            this.PropertyBag.PropertyChanged += this.OnPropertyChanged;
            // CurrentDispatcher returns the constructing thread's dispatcher, creating one if that
            // thread has none.
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, args);
            }
        }

        /// <summary>
        /// Returns the bag's bool result unchanged.
        /// </summary>
        protected bool Set<T>(string name, T value)
        {
            return this.PropertyBag.Set<T>(name, value);
        }

        public bool Set<T>(Expression<Func<T>> expr, T value)
        {
            return this.PropertyBag.Set<T>(expr, value);
        }

        protected T Get<T>(string name)
        {
            return this.PropertyBag.Get<T>(name);
        }

        public T Get<T>(Expression<Func<T>> expr)
        {
            return this.PropertyBag.Get<T>(expr);
        }

        protected Obrotro.Collections.PropertyBag PropertyBag { get; private set; }

        protected Dispatcher Dispatcher { get; private set; }
    }
}
