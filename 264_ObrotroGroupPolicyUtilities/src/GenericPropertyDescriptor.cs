/*
 * A property descriptor backed by a getter and an optional setter delegate that run on the
 * unwrapped item. Components may be facades or bare items, because every call unwraps them through
 * BindingFacade.GetWrappedItem first. Without a setter the property reports itself read-only, and
 * reset and serialization are turned off.
 */
using System;
using System.ComponentModel;

namespace Obrotro.GroupPolicy.Utilities
{
    class GenericPropertyDescriptor<UComponent, UReturn> : PropertyDescriptor
    {
        private Func<UComponent, UReturn> _getter;
        private Action<UComponent, UReturn> _setter;

        public GenericPropertyDescriptor(string name, Func<UComponent, UReturn> getter)
            : this(name, getter, null)
        { }

        public GenericPropertyDescriptor(string name, Func<UComponent, UReturn> getter, Action<UComponent, UReturn> setter)
            : base(name, null)
        {
            _getter = getter;
            _setter = setter;
        }

        public override object GetValue(object component)
        {
            return _getter(BindingFacade<UComponent>.GetWrappedItem(component));
        }

        public override bool IsReadOnly
        {
            get { return _setter == null; }
        }

        public override void SetValue(object component, object value)
        {
            // The value is cast directly, with no converter; for a bool property a string value
            // throws InvalidCastException. The change event uses the component as passed in, so
            // listeners registered on a facade hear it only when the facade was passed.
            _setter(BindingFacade<UComponent>.GetWrappedItem(component), (UReturn)value);
            OnValueChanged(component, EventArgs.Empty);
        }

        #region PropertyDescriptor Members


        public override Type ComponentType
        {
            get { return typeof(UComponent); }
        }

        public override Type PropertyType
        {
            get { return typeof(UReturn); }
        }

        #endregion

        #region PropertyDescriptor Members


        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
            throw new NotSupportedException();
        }

        public override bool ShouldSerializeValue(object component)
        {
            // Returning false means designers never persist this property.
            return false;
        }

        #endregion
    }
}
