/*
 * Exposes one value of an enum property as a bool property. The getter reports whether the base
 * property currently equals this value, and setting true writes that value. It listens for changes
 * on the base property for the facade and re-raises them, so each expanded flag updates when the
 * enum changes.
 */
using System.ComponentModel;
using System;

namespace Obrotro.GroupPolicy.Utilities
{
    class EnumPropertyDescriptor<TComponent> : GenericPropertyDescriptor<TComponent, bool>
    {
        private BindingFacade<TComponent> _component;

        internal EnumPropertyDescriptor(string name, BindingFacade<TComponent> component, PropertyDescriptor baseDescriptor, object enumValue)
            : base(name, Getter(baseDescriptor, enumValue), Setter(baseDescriptor, enumValue))
        {
            _component = component;
            baseDescriptor.AddValueChanged(_component, OnBaseComponentChanged);
        }

        void OnBaseComponentChanged(object sender, EventArgs e)
        {
            OnValueChanged(_component, EventArgs.Empty);
        }

        private static Func<TComponent, bool> Getter(PropertyDescriptor pd, object enumValue)
        {
            // When the base property holds B, the flag built for B reads true and every other flag
            // reads false.
            return component => pd.GetValue(component).Equals(enumValue);
        }

        private static Action<TComponent, bool> Setter(PropertyDescriptor pd, object enumValue)
        {
            return (component, boolean) =>
            {
                // Setting false does nothing, because clearing one flag cannot choose which other
                // value should replace it.
                if (boolean)
                {
                    pd.SetValue(component, enumValue);
                }
            };
        }
    }
}
