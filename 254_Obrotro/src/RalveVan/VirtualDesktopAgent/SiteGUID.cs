/*
 * Holds a policy setting whose Value is a GUID in string form, with a StateDefault State, stored
 * in a TransactionalPropertyBag that raises change notifications. The setter stores any string.
 * OnValidate checks the format when the bag raises Preparing, and only while State is Enabled.
 */
using System;
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

using Obrotro.RalveVan.VirtualDesktopAgent.Resources;

namespace Obrotro.RalveVan.VirtualDesktopAgent
{
    public sealed class SiteGUID : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        private void OnValidate()
        {
            if(State == StateDefault.Enabled)
            {
                try
                {
                    // The string is parsed only to test it, and the Guid is discarded. A null or
                    // badly formed string makes the constructor throw, and both cases become the
                    // same InvalidOperationException.
                    new Guid(Value);
                }
                catch
                {
                    throw new InvalidOperationException(VDAresources.SiteGUID_Validation);
                }
            }
        }

        public SiteGUID()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += delegate(object s,EventArgs e) { this.Validate(); };
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State",value); }
        }

        public string Value
        {
            get { return _properties.Get<string>("Value"); }
            set { _properties.Set<string>("Value",value); }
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
