/*
 * Holds two separate settings, an absolute limit and a percentage. Each stores a StateDefault
 * State and an integer Value by string key in its own transactional property bag. Both classes
 * have the same shape and differ only in the range their Value setter accepts: zero and up for the
 * limit, and zero to one hundred for the percent. Each class hands PropertyChanged subscriptions
 * to its bag.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.Properties;
namespace Obrotro.ICA.VCPolicies
{
    public sealed class ComPortBandwidthLimit : INotifyPropertyChanged
    {
        /// <summary>
        /// The only store for State and Value. The constructor creates it with this instance as its
        /// owner.
        /// </summary>
        TransactionalPropertyBag _properties;

        public ComPortBandwidthLimit()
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
                // Negatives are rejected before storing, so a failed set leaves the previous Value
                // in the bag.
                if (value < 0)
                    throw new InvalidOperationException(Resources.NegativeValues_ValidationMessage);
                this._properties.Set<int>("Value", value);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
        }
    }

    public sealed class ComPortBandwidthPercent : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public ComPortBandwidthPercent()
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
                // Both ends are inclusive: 0 and 100 are stored, while -1 or 101 throw and leave
                // the bag unchanged.
                if (value < 0 || value > 100)
                    throw new InvalidOperationException(Resources.Percentage_ValidationMessage);
                this._properties.Set<int>("Value", value);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // The handler is not held in a field of this class; the bag registers it together with
            // this instance.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
        }
    }
}
