/*
 * Holds one setting as a StateDefault State and an integer Value, both kept by string key in a
 * transactional property bag instead of in fields. The Value setter accepts only zero or more, and
 * change notifications go through the same bag.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.Properties;
namespace Obrotro.ICA.VCPolicies
{
    public sealed class ClipboardBandwidthLimit : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public ClipboardBandwidthLimit()
        {
            // Create our property bag that can be transacted
            this._properties = new TransactionalPropertyBag(this);

            // Perform a validation just before saving
            this._properties.Preparing += (s, e) => this.Validate();
        }

        public StateDefault State
        {
            // The getter and setter use the same key, so renaming one without the other means
            // reads no longer find the stored value.
            get { return this._properties.Get<StateDefault>("State"); }
            set { this._properties.Set<StateDefault>("State", value); }
        }

        public int Value
        {
            get { return this._properties.Get<int>("Value"); }
            set
            {
                // A negative number throws before Set runs, so the bag keeps its earlier value: -5
                // throws, while 0 is stored.
                if (value < 0)
                    throw new InvalidOperationException(Resources.NegativeValues_ValidationMessage);
                this._properties.Set<int>("Value", value);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // No delegate is kept here; the bag registers the handler together with this instance.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
        }
    }
}
