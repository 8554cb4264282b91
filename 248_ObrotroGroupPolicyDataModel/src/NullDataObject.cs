/*
 * Holds a setting's State and unrecognised data, keeping State in a TransactionalPropertyBag that
 * also raises the object's PropertyChanged events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.GroupPolicy.DataModel.Resources;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.GroupPolicy.DataModel
{
    internal class NullDataObject : INotifyPropertyChanged
    {
        public NullDataObject()
        {
            _propertyBag = new TransactionalPropertyBag(this);
            UnknownData = new Dictionary<string, object>();
        }
        TransactionalPropertyBag _propertyBag;

        public State State
        {
            get
            {
                return _propertyBag.Get<State>("State");
            }
            set
            {
                // Only changes into or out of Uninstalled are accepted: a move from Uninstalled to
                // another value passes, but a move between two values that are both not
                // Uninstalled throws.
                if (State != State.Uninstalled && value != State.Uninstalled)
                {
                    throw new ArgumentException(Strings.Raw.ErrorModifyingUninstalledSetting);
                }

                _propertyBag.Set<State>("State", value);
            }
        }

        public IDictionary<string, object> UnknownData { get; internal set; }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers attach to the bag, so subscribers receive the events the bag raises.
            add { _propertyBag.PropertyChanged += value; }
            remove { _propertyBag.PropertyChanged -= value; }
        }

        #endregion
    }
}
