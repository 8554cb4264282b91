/*
 * Models a limit and a percentage setting as two independent classes. Each class keeps a
 * StateDefault State and an integer Value under fixed string keys in a transactional property bag
 * it creates for itself. The Value setters check their range before writing to the bag, and each
 * class routes PropertyChanged add and remove through that bag. The bag's Preparing event is wired
 * to Validate when the class is constructed.
 */
using System;
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.Properties;
namespace Obrotro.ICA.VCPolicies
{
    public sealed class FileRedirectionBandwidthLimit : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds every value of this setting by key, and supplies the Preparing event and the
        /// change-handler registration.
        /// </summary>
        TransactionalPropertyBag _properties;

        public FileRedirectionBandwidthLimit()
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
                // The check comes before Set, so an invalid number such as -1 throws and nothing
                // is written.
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

        /// <summary>
        /// Called through the Preparing handler wired in the constructor, and public so callers can
        /// also run it directly.
        /// </summary>
        public void Validate()
        {
        }
    }

    public sealed class FileRedirectionBandwidthPercent : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public FileRedirectionBandwidthPercent()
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
                // The range is 0 to 100 inclusive: 100 is stored, and 101 throws with the
                // percentage message.
                if (value < 0 || value > 100)
                    throw new InvalidOperationException(Resources.Percentage_ValidationMessage);
                this._properties.Set<int>("Value", value);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            // Subscription is passed to the bag along with this instance rather than stored here.
            add { this._properties.AddPropertyChangedHandler(this, value); }
            remove { this._properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
        }
    }
}
