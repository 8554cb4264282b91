/*
 * Holds one setting as a StateDefault State and an integer Value, both kept by string key in a
 * transactional property bag. The Value setter turns away negatives, and the bag's Preparing event
 * calls Validate.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.Properties;
namespace Obrotro.ICA.VCPolicies
{
    public sealed class OverallBandwidthLimit : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public OverallBandwidthLimit()
        {
            // Create our property bag that can be transacted
            this._properties = new TransactionalPropertyBag(this);

            // Perform a validation just before saving
            this._properties.Preparing += (s, e) => this.Validate();
        }

        public StateDefault State
        {
            get { return this._properties.Get<StateDefault>("State"); }
            set { this._properties.Set<StateDefault>("State", value); }
        }

        public int Value
        {
            get { return this._properties.Get<int>("Value"); }
            set
            {
                // Rejection happens before Set, so a value of -1 throws and the stored Value stays
                // as it was, while 0 is accepted.
                if (value < 0)
                    throw new InvalidOperationException(Resources.NegativeValues_ValidationMessage);
                this._properties.Set<int>("Value", value);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // The handler goes to the bag with this instance; no event field exists in this class.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
        }
    }
}
