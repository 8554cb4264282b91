/*
 * Holds the HTTP port policy setting as a state and an integer port in a transactional property
 * bag. The CGP port class checks its port only when Validate runs. Here the range is checked in
 * the Value setter, so a bad port throws at assignment and is never stored. Validate, run on the
 * bag's Preparing event, adds no further check.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.PrintingPolicies;
using Obrotro.ICA.PrintingPolicies.Properties;

namespace Obrotro.ICA.PrintingPolicies
{
    public sealed class UpsHttpPort : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public UpsHttpPort()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        public int Value
        {
            get { return _properties.Get<int>("Value"); }
            set
            {
                // Accepts 0 through 65535 inclusive, a wider range than
                // PrintingDataValidation.IsPortValid; for example -1 or 70000 throw.
                if ((value < 0) || (value > 65535))
                {
                    throw new InvalidOperationException(String.Format(Resources.UpsInvalidPort_ValidationMessage, "GSOAP"));
                } 

                _properties.Set("Value", value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        { 
        }
    }
}
