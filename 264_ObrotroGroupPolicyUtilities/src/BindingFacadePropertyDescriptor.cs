using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Obrotro.GroupPolicy.Utilities
{
    /// <summary>
    /// A computed property on a facade whose value comes from an expression over the wrapped item
    /// and which may be writable through an optional action.
    /// </summary>
    internal class BindingFacadePropertyDescriptor<TComponent, TProperty> : PropertyDescriptor
    {
        private Func<TComponent, TProperty> _readTransform;
        private Action<TComponent, TProperty> _writeAction;
        private BindingFacade<TComponent> _facade;

        internal BindingFacadePropertyDescriptor(string propertyName, BindingFacade<TComponent> facade, Expression<Func<TComponent, TProperty>> readTransform, Action<TComponent, TProperty> writeAction)
            : base(propertyName, null)
        {
            _facade = facade;

            // Must run while the expression tree is still at hand; the compiled delegate cannot be
            // inspected for the properties it reads.
            WireUpDependentProperties(facade, readTransform);

            // finally initialize for execution
            _readTransform = readTransform.Compile();
            _writeAction = writeAction;
        }

        private void WireUpDependentProperties(BindingFacade<TComponent> facade, Expression<Func<TComponent, TProperty>> readTransform)
        {
            PropertyDescriptorDependencyVisitor visitor = new PropertyDescriptorDependencyVisitor(readTransform);

            // wire up the expression's referenced properties to trigger updates via OnValueChanged
            foreach (MemberExpression memberExpression in visitor.ReferencedProperties)
            {
                // Only two shapes are hooked: a member of another member's result, and a member of
                // the lambda parameter. Other shapes raise no changes.
                switch (memberExpression.Expression.NodeType)
                {
                    case ExpressionType.MemberAccess:
                        // handle properties on properties
                        // the expression funcs don't work because we're closing over the Subject property
                        // of the Facade, so we have to make a new function that evaluates this particular
                        // subexpression
                        object subject = Expression.Lambda<Func<TComponent, object>>(Expression.Convert(memberExpression.Expression, typeof(object)), readTransform.Parameters).Compile().Invoke(BindingFacade<TComponent>.GetWrappedItem(facade));
                        PropertyDescriptor innerPropertyDescriptor = TypeDescriptor.GetProperties(subject)[memberExpression.Member.Name];
                        if (innerPropertyDescriptor.SupportsChangeEvents)
                        {
                            innerPropertyDescriptor.AddValueChanged(subject, ReplacedDescriptorValueChanged);
                            // This leaves the switch only, so every referenced property after
                            // the first hooked one is wired too.
                            break;
                        }
                        else
                        {
                            INotifyPropertyChanged inpd = subject as INotifyPropertyChanged;
                            if (inpd != null)
                            {
                                inpd.PropertyChanged += inpd_PropertyChanged;
                                break;
                            }
                        }
                        break;
                    case ExpressionType.Parameter:
                        // handle properties on the facade model as a whole
                        PropertyDescriptor simplePd = facade.GetProperties()[memberExpression.Member.Name];
                        if (simplePd.SupportsChangeEvents)
                        {
                            simplePd.AddValueChanged(facade, ReplacedDescriptorValueChanged);
                        }
                        break;
                }
            }
        }

        private void inpd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnValueChanged(_facade, EventArgs.Empty);
        }

        // wired up for two value changed cases, only the invoking case differs
        private void ReplacedDescriptorValueChanged(object sender, EventArgs e)
        {
            OnValueChanged(_facade, EventArgs.Empty);
        }

        #region PropertyDescriptor Overrides

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override Type ComponentType
        {
            get { return typeof(TComponent); }
        }

        public override object GetValue(object oComponent)
        {
            // Only the facade this descriptor was built for is accepted, because the value is
            // always read from that facade.
            if (!Equals(oComponent, _facade))
                throw new ArgumentException("Must be the original facade", "oComponent");

            return _readTransform(BindingFacade<TComponent>.GetWrappedItem(_facade));
        }

        public override bool IsReadOnly
        {
            get { return (_writeAction == null); }
        }

        public override Type PropertyType
        {
            get { return typeof(TProperty); }
        }

        public override void ResetValue(object component)
        {
            throw new NotSupportedException();
        }

        public override void SetValue(object oComponent, object value)
        {
            if (!Equals(oComponent, _facade))
                throw new ArgumentException("Must be the original facade", "oComponent");

            // coerce it to work if the value supplied is of the wrong type but congruent
            // don't use as casts because it doesn't coerce value types
            TProperty tvalue = (value == null || value.GetType() == PropertyType) ? (TProperty)value :
                (TProperty)Converter.ConvertFrom(value);

            // Throws when the property was added without a write action.
            _writeAction(BindingFacade<TComponent>.GetWrappedItem(_facade), tvalue);
            OnValueChanged(_facade, EventArgs.Empty);
        }

        public override bool ShouldSerializeValue(object component)
        {
            throw new NotSupportedException();
        }

        public override bool SupportsChangeEvents
        {
            get { return true; }
        }
        #endregion
    }

}
