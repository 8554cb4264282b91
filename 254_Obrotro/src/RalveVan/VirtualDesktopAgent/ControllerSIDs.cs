/*
 * Holds a policy setting whose Value is a space-separated list of security identifiers in string
 * form, with a StateDefault State. Both are stored in a TransactionalPropertyBag that raises
 * change notifications. OnValidate runs when the bag raises Preparing, and only while State is
 * Enabled. It requires at least one entry, and every entry must parse as a SecurityIdentifier. Any
 * failure surfaces as one InvalidOperationException with the same message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Principal;

using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

using Obrotro.RalveVan.VirtualDesktopAgent.Resources;

namespace Obrotro.RalveVan.VirtualDesktopAgent
{
    public sealed class ControllerSIDs : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        private void OnValidate()
        {
            if(State == StateDefault.Enabled)
            {
                try
                {
                    string sids = Value;
                    List<string> sidList = new List<string>();
                    // Only spaces split the list, and empty entries from repeated spaces are
                    // dropped. A null Value throws here and is reported through the catch like any
                    // other failure.
                    foreach (string sid in sids.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        sidList.Add(sid.Trim());
                    }
                    // Throw errors if the list contains bogus SIDs, or doesn't contain any at all
                    ReadOnlyCollection<string> finalSidList = new ReadOnlyCollection<string>(sidList);
                    List<SecurityIdentifier> validSIDs = new List<SecurityIdentifier>();
                    foreach(string sid in finalSidList)
                    {
                        // The SecurityIdentifier constructor throws on a string that is not a
                        // valid SID, so one bad entry fails the whole list.
                        validSIDs.Add(new SecurityIdentifier(sid));
                    }
                    if (validSIDs.Count == 0)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    // Parse errors, a null Value and an empty list all end here with the same
                    // message, so callers cannot tell them apart.
                    throw new InvalidOperationException(VDAresources.Controller_SIDs_Validation);
                }
            }
        }

        public ControllerSIDs()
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
