/*
 * Holds the CGP port policy setting as a state and a port string in a transactional property bag,
 * and rejects an enabled setting whose port is invalid. The setters store any text unchecked; the
 * check runs only in Validate, which the bag's Preparing event calls.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.PrintingPolicies;
using Obrotro.ICA.PrintingPolicies.Properties;

namespace Obrotro.ICA.PrintingPolicies
{
    public sealed class UpsCgpPort : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public UpsCgpPort()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        public String Value
        {
            get { return _properties.Get<String>("Value"); }
            set { _properties.Set("Value", value); }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
            
            // NotConfigured and UseDefault skip the check, so any Value, even null, is accepted
            // with them.
            if (State == StateDefault.Enabled)
            {
                // Null, non-numeric text, "0" or "65535" fail here; for example "8080" passes and
                // "abc" throws.
                bool isValidPort = PrintingDataValidation.IsPortStringValid(Value);

                if (!isValidPort)
                {
                    throw new InvalidOperationException(String.Format(Resources.UpsInvalidPort_ValidationMessage, "CGP"));
                }
            }
        }
    }
}
