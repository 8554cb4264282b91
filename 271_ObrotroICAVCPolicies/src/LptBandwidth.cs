/*
 * Defines an absolute limit and a percentage setting that share one layout. Each has a
 * StateDefault State and an integer Value read and written by string key through a transactional
 * property bag owned by the instance. Only the Value setter differs: the limit refuses negatives,
 * and the percentage refuses anything outside 0 to 100. Each class passes change-handler
 * subscriptions to its bag, and Validate is hooked to the bag's Preparing event.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.Properties;
namespace Obrotro.ICA.VCPolicies
{
    public sealed class LptBandwidthLimit : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public LptBandwidthLimit()
        {
            // Create our property bag that can be transacted
            this._properties = new TransactionalPropertyBag(this);

            // Perform a validation just before saving
            this._properties.Preparing += (s, e) => this.Validate();
        }

        public StateDefault State
        {
            // The key string must match the one in the setter for State to round-trip.
            get { return this._properties.Get<StateDefault>("State"); }
            set { this._properties.Set<StateDefault>("State", value); }
        }

        public int Value
        {
            get { return this._properties.Get<int>("Value"); }
            set
            {
                // The check runs before Set, so -3 throws and the bag keeps what it held.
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

    public sealed class LptBandwidthLimitPercent : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public LptBandwidthLimitPercent()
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
                // The bounds are inclusive, so 0 and 100 pass, while 150 throws with the
                // percentage message.
                if (value < 0 || value > 100)
                    throw new InvalidOperationException(Resources.Percentage_ValidationMessage);
                this._properties.Set<int>("Value", value);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        /// <summary>
        /// Runs from the Preparing handler registered in the constructor, and can also be called
        /// directly.
        /// </summary>
        public void Validate()
        {
        }
    }
}
