/*
 * Holds a percentage policy setting: a StateDefault State plus an integer Value, both kept in a
 * TransactionalPropertyBag that raises change notifications. Value is range-checked on assignment.
 * Validate is hooked to the bag's Preparing event but is empty.
 */
using System;
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

using Obrotro.RalveVan.VirtualDesktopAgent.Resources;

namespace Obrotro.RalveVan.VirtualDesktopAgent
{
    public sealed class CPUUsageMonitoring_Threshold : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public CPUUsageMonitoring_Threshold()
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
                // The range is 0 through 100 inclusive. For example, 100 is stored, while 101 or
                // -1 throws before Set and leaves the previous Value in the bag. This check runs
                // whatever State is.
                if(value < 0 || value > 100)
                {
                    throw new InvalidOperationException(VDAresources.Validation_InvalidPercentage);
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
