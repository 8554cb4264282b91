/*
 * Presents one property of the wrapped item as a property of its BindingFacade. Every call takes
 * the facade as its component, unwraps it through BindingFacade.GetWrappedItem and passes the call
 * to the item's own descriptor. Change notifications are raised with the facade as the component,
 * so listeners registered on the facade receive them.
 */
using System;
using System.ComponentModel;

namespace Obrotro.GroupPolicy.Utilities
{
    public class BindingFacadeForwardingDescriptor<TComponent> : PropertyDescriptor
    {
        /// <summary>
        /// The descriptor that TypeDescriptor reported for the wrapped item; every override calls
        /// it.
        /// </summary>
        private PropertyDescriptor InnerDescriptor;

        public BindingFacadeForwardingDescriptor(object component, PropertyDescriptor innerDescriptor)
            : base(innerDescriptor.Name, null)
        {
            InnerDescriptor = innerDescriptor;

            // The hook is set once, on the unwrapped item, and its handler re-raises the change
            // with the facade captured at construction.
            if (InnerDescriptor.SupportsChangeEvents)
            {
                InnerDescriptor.AddValueChanged(
                    GetWrappedItem(component), 
                    (sender, e) => OnValueChanged(component, e));
            }
        }

        private static TComponent GetWrappedItem(object component)
        {
            return BindingFacade<TComponent>.GetWrappedItem(component);
        }

        #region PropertyDescriptor Overrides
        public override bool CanResetValue(object component)
        {
            return InnerDescriptor.CanResetValue(GetWrappedItem(component));
        }

        public override Type ComponentType
        {
            // Reports the facade type rather than TComponent, because binders pass facades to this
            // descriptor.
            get { return typeof(BindingFacade<TComponent>); }
        }

        public override object GetValue(object component)
        {
            return InnerDescriptor.GetValue(GetWrappedItem(component));
        }

        public override bool IsReadOnly
        {
            get { return InnerDescriptor.IsReadOnly; }
        }

        public override Type PropertyType
        {
            get { return InnerDescriptor.PropertyType; }
        }

        public override void ResetValue(object component)
        {
            InnerDescriptor.ResetValue(GetWrappedItem(component));
        }

        public override void SetValue(object component, object value)
        {
            InnerDescriptor.SetValue(GetWrappedItem(component), value);
            // Raised whether or not the inner descriptor supports change events, so writes made
            // through this descriptor always notify listeners on the facade.
            this.OnValueChanged(component, EventArgs.Empty);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return InnerDescriptor.ShouldSerializeValue(GetWrappedItem(component));
        }

        public override bool SupportsChangeEvents
        {
            get { return InnerDescriptor.SupportsChangeEvents; }
        }

        #endregion
    }
}
