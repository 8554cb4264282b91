/*
 * Holds a policy setting pairing a StateDefault State with a non-negative integer Value, both kept
 * in a TransactionalPropertyBag that raises change notifications. Bad values are refused in the
 * Value setter itself. Validate, subscribed to Preparing, performs no further check.
 */
using System;
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

using Obrotro.RalveVan.VirtualDesktopAgent.Resources;

namespace Obrotro.RalveVan.VirtualDesktopAgent
{
    public sealed class ICALatencyMonitoring_Period : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public ICALatencyMonitoring_Period()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += delegate(object s,EventArgs e) { this.Validate(); };
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State",value); }
        }

        public int Value
        {
            get { return _properties.Get<int>("Value"); }
            set 
            { 
                // Zero is allowed. Any negative number throws before Set is called, so the bag
                // keeps its previous Value.
                if(value < 0)
                {
                    throw new InvalidOperationException(VDAresources.Validation_MustBePositive);
                }
                _properties.Set<Int32>("Value",value); 
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this,value); }
            remove { _properties.RemovePropertyChangedHandler(this,value); }
        }

        public void Validate()
        {
        }
    }
}
