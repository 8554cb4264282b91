/*
 * Gives derived models a private PropertyBag and re-raises each of the bag's change notifications
 * as the object's own PropertyChanged, with the object as sender. Derived classes store values
 * through the protected PropertyBag, and cloning gives the copy its own bag.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Base class that wraps up an 'Extensions' style bag of properties.
    /// </summary>
    public abstract class ObjectWithPropertyBag : INotifyPropertyChanged
    {
        private PropertyBag _propertyBag;

        protected ObjectWithPropertyBag()
        {
            // Passing false lets any thread call Set on this bag.
            _propertyBag = new PropertyBag(false);
            _propertyBag.PropertyChanged += PropertyBagPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected ObjectWithPropertyBag CloneObjectWithPropertyBag()
        {
            // MemberwiseClone copies the _propertyBag reference, so until ClonePropertyBag runs
            // the copy would share the original's stored values.
            var result = (ObjectWithPropertyBag)MemberwiseClone();
            // The memberwise clone will duplicate PropertyChanged but that might be the wrong object
            result.PropertyChanged = null;
            result.ClonePropertyBag();
            return result;
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            var propertyName = ReflectionUtilities.GetPropertyName(property);
            OnPropertyChanged(propertyName);
        }

        private void PropertyBagPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Reading the delegate once into a local means a handler removed between the check and
            // the call cannot leave a null to invoke.
            var handler = Interlocked.CompareExchange(ref PropertyChanged, null, null);
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void ClonePropertyBag()
        {
            _propertyBag.PropertyChanged -= PropertyBagPropertyChanged;

            var oldPropertyBag = _propertyBag;
            // The copy is filled before the clone subscribes, so duplicating values raises nothing
            // on the clone's PropertyChanged.
            _propertyBag = new PropertyBag(false);
            _propertyBag.Duplicate(oldPropertyBag);

            _propertyBag.PropertyChanged += PropertyBagPropertyChanged;
        }

        protected PropertyBag PropertyBag
        {
            get { return _propertyBag; }
        }

      }
}
