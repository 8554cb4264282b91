/*
 * Holds an absolute limit and a percentage setting as two classes built the same way. Each keeps a
 * StateDefault State and an integer Value by string key in its own transactional property bag,
 * created in the constructor. The constructor also wires the bag's Preparing event to Validate.
 * The Value setters differ only in range: the limit accepts zero and up, and the percentage
 * accepts 0 through 100. Each class forwards PropertyChanged subscriptions to its bag.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.Properties;
namespace Obrotro.ICA.VCPolicies
{
    public sealed class PrinterBandwidthLimit : INotifyPropertyChanged
    {
        /// <summary>
        /// The single store for this instance's State and Value; the constructor creates it with
        /// this instance as owner.
        /// </summary>
        TransactionalPropertyBag _properties;

        public PrinterBandwidthLimit()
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
                // An invalid number throws before Set, so -10 leaves the earlier Value untouched.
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

    public sealed class PrinterBandwidthPercent : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public PrinterBandwidthPercent()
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
                // Both ends are inclusive: 0 and 100 are stored, while 101 throws and nothing is
                // written.
                if (value < 0 || value > 100)
                    throw new InvalidOperationException(Resources.Percentage_ValidationMessage);
                this._properties.Set<int>("Value", value);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // The handler is registered in the bag together with this instance instead of in a
            // local field.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
        }
    }
}
