/*
 * Wraps one object so that data binding sees the object's own properties, plus extra computed
 * properties and per-value flags for enum properties. The constructor fills a descriptor
 * collection with one forwarding descriptor for each existing property. AddProperty and ExpandEnum
 * append more descriptors to that same collection, and GetProperties hands the collection out as
 * it is. Descriptors reach the real object through the static GetWrappedItem. Equals and
 * GetHashCode pass to the wrapped item, so a facade compares equal to its item from the facade's
 * side and hashes the same.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Obrotro.GroupPolicy.Utilities
{
    public class BindingFacade<TComponent> : CustomTypeDescriptor
    {
        /// <summary>
        /// GetProperties returns this same instance, so properties added after a binder has read it
        /// appear in the collection the binder already holds.
        /// </summary>
        private PropertyDescriptorCollection _propertyDescriptors;

        private TComponent WrappedItem { get; set; }

        public BindingFacade(TComponent wrappedItem)
        {
            // For a value-type TComponent this comparison is never true, so only reference types
            // can be rejected here.
            if (wrappedItem == null)
            {
                throw new ArgumentNullException("wrappedItem");
            }

            WrappedItem = wrappedItem;
            CreateBasePropertyDescriptors(wrappedItem);
        }

        private void CreateBasePropertyDescriptors(TComponent wrappedItem)
        {
            // wire up all the property descriptors for the wrapped item
            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(wrappedItem);

            PropertyDescriptor[] propertyDescriptors = new PropertyDescriptor[pdc.Count];
            for (int i = 0; i < pdc.Count; i++)
            {
                // Each forwarding descriptor gets the facade, not the item, so it can raise change
                // events with the facade as the component.
                propertyDescriptors[i] = new BindingFacadeForwardingDescriptor<TComponent>(this, pdc[i]);
            }

            _propertyDescriptors = new PropertyDescriptorCollection(propertyDescriptors);
        }

        [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static TComponent GetWrappedItem(object o)
        {
            // Accepts either a facade or a bare item; any other type makes the cast throw
            // InvalidCastException.
            BindingFacade<TComponent> facade = o as BindingFacade<TComponent>;
            if (facade != null)
            {
                return facade.WrappedItem;
            }
            else
            {
                return (TComponent)o;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public void AddProperty<TProperty>(string propertyName, Expression<Func<TComponent, TProperty>> readTransform)
        {
            // The expression tree is passed uncompiled so the new descriptor can inspect which
            // members it reads and hook their change events; with no write action the property is
            // read-only.
            _propertyDescriptors.Add(new BindingFacadePropertyDescriptor<TComponent, TProperty>(propertyName, this, readTransform, null));
        }

        public void AddProperty<TProperty>(string propertyName, TProperty instance)
        {
            _propertyDescriptors.Add(new BindingFacadePropertyDescriptor<TComponent, TProperty>(propertyName, this, _ => instance, null));
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public void AddProperty<TProperty>(string propertyName, Expression<Func<TComponent, TProperty>> readTransform, Action<TComponent, TProperty> writeAction)
        {
            _propertyDescriptors.Add(new BindingFacadePropertyDescriptor<TComponent, TProperty>(propertyName, this, readTransform, writeAction));
        }

        /// <summary>
        /// Needs an existing property whose type is an enum, or Enum.GetValues throws. For example,
        /// a property "Mode" with values A and B adds bool properties "Mode_A" and "Mode_B".
        /// </summary>
        public void ExpandEnum(string enumPropertyName)
        {
            PropertyDescriptor basePropertyDescriptor = _propertyDescriptors[enumPropertyName];
            var pds = Enum.GetValues(basePropertyDescriptor.PropertyType)
                .Cast<object>()
                .Select(enumValue =>
                    new EnumPropertyDescriptor<TComponent>(enumPropertyName + "_" + enumValue.ToString(), this, basePropertyDescriptor, enumValue));

            // The Select is lazy, so each EnumPropertyDescriptor is built, and subscribes to the
            // base property, only as this loop reaches it.
            foreach (PropertyDescriptor pd in pds)
            {
                _propertyDescriptors.Add(pd);
            }
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return _propertyDescriptors;
        }

        public override bool Equals(object obj)
        {
            // are we ourselves?
            // use reference checking because our Equals might be messed up
            if (ReferenceEquals(this, obj))
                return true;

            // pass otherwise
            return WrappedItem.Equals(obj);
        }

        public override int GetHashCode()
        {
            return WrappedItem.GetHashCode();
        }
    }
}
