/*
 * Holds a policy setting made of a StateDefault State and a non-negative integer Value, both kept
 * in a TransactionalPropertyBag that raises change notifications. Assignment enforces the range,
 * so a bad Value fails immediately. Validate, hooked to Preparing, adds nothing.
 */
using System;
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

using Obrotro.RalveVan.VirtualDesktopAgent.Resources;

namespace Obrotro.RalveVan.VirtualDesktopAgent
{
    public sealed class ProfileLoadTimeMonitoring_Threshold : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public ProfileLoadTimeMonitoring_Threshold()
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
                // Zero passes. Any negative value throws before the bag is updated, so the stored
                // Value remains what it was, regardless of State.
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
