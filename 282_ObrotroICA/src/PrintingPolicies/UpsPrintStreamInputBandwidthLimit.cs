/*
 * Holds the print stream input bandwidth limit policy as a state and an integer in a transactional
 * property bag. Negative limits are rejected in the Value setter, which throws before storing, so
 * the bag never holds one. Validate, run on the bag's Preparing event, adds nothing further.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.PrintingPolicies;
using Obrotro.ICA.PrintingPolicies.Properties;


namespace Obrotro.ICA.PrintingPolicies
{
    public sealed class UpsPrintStreamInputBandwidthLimit : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public UpsPrintStreamInputBandwidthLimit()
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
                // Zero passes and is stored; there is no upper bound, so any value up to
                // int.MaxValue is accepted.
                if (value < 0)
                {
                    throw new InvalidOperationException(Resources.UpsInvalidBandwidth_ValidationMessage);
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
