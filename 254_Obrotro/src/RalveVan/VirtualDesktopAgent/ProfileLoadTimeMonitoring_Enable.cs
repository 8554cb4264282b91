/*
 * Holds a single on/off policy setting, a StateAllowed State, kept in a TransactionalPropertyBag
 * that stores it and raises change notifications. Validate is attached to the bag's Preparing
 * event but has no checks, so every State passes.
 */
using System;
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

using Obrotro.RalveVan.VirtualDesktopAgent.Resources;

namespace Obrotro.RalveVan.VirtualDesktopAgent
{
    public sealed class ProfileLoadTimeMonitoring_Enable : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public ProfileLoadTimeMonitoring_Enable()
        {
            _properties = new TransactionalPropertyBag(this);
            // Validate runs each time the bag raises Preparing.
            _properties.Preparing += delegate(object s,EventArgs e) { this.Validate(); };
        }

        public StateAllowed State
        {
            get { return _properties.Get<StateAllowed>("State"); }
            set { _properties.Set<StateAllowed>("State",value); }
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
