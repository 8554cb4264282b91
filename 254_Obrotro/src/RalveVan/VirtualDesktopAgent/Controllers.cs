/*
 * Holds a policy setting whose Value is a space-separated list of controller names, with a
 * StateDefault State, both kept in a TransactionalPropertyBag that raises change notifications.
 * OnValidate runs through the bag's Preparing event, and only while State is Enabled. It requires
 * the list to hold at least one name, and the names themselves are not checked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

using Obrotro.RalveVan.VirtualDesktopAgent.Resources;

namespace Obrotro.RalveVan.VirtualDesktopAgent
{
    public sealed class Controllers : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        private void OnValidate()
        {
            if(State == StateDefault.Enabled)
            {
                try
                {
                    string fqdns = Value;
                    List<string> fqdnList = new List<string>();
                    // Only spaces separate names, and empty entries are dropped. For example, "  x
                    // y " gives two names and "   " gives none. A null Value throws here and is
                    // caught below.
                    foreach (string fqdn in fqdns.Split(new char[]{' '},StringSplitOptions.RemoveEmptyEntries))
                    {
                        fqdnList.Add(fqdn.Trim());
                    }
                    // Throw errors if the list doesn't contain any FQDNs at all
                    ReadOnlyCollection<string> finalFqdnList = new ReadOnlyCollection<string>(fqdnList);
                    if(fqdnList.Count == 0)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    // An empty list and a null Value both end here with the same message.
                    throw new InvalidOperationException(VDAresources.Controllers_Validation);
                }
            }
        }

        public Controllers()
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
