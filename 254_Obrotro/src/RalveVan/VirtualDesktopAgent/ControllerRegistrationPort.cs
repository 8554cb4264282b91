/*
 * Holds a port policy setting, a StateDefault State and an Int32 Value, in a
 * TransactionalPropertyBag that raises change notifications. The setters store any value. The
 * range check runs in OnValidate when the bag raises Preparing, and only while State is Enabled.
 */
using System;
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

using Obrotro.RalveVan.VirtualDesktopAgent.Resources;

namespace Obrotro.RalveVan.VirtualDesktopAgent
{
    public sealed class ControllerRegistrationPort : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        private void OnValidate()
        {
            if(State == StateDefault.Enabled)
            {
                // The range is 0 to 65535 inclusive. For example, the setter stores 70000 without
                // error and this check rejects it. While State is not Enabled, the value is never
                // checked.
                if( Value < 0 || Value > 65535 )
                {
                    throw new InvalidOperationException(VDAresources.ControllerRegistrationPort_Validation);
                }
            }
        }

        public ControllerRegistrationPort()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += delegate(object s,EventArgs e) { this.Validate(); };
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State",value); }
        }

        public Int32 Value
        {
            get { return _properties.Get<Int32>("Value"); }
            set { _properties.Set<Int32>("Value",value); }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this,value); }
            remove { _properties.RemovePropertyChangedHandler(this,value); }
        }

        public void Validate()
        {
            OnValidate();
        }
    }
}
