/*
 * Three sealed policy classes keep their values in a TransactionalPropertyBag under string keys
 * rather than in fields, and route PropertyChanged subscriptions to that bag. Each constructor
 * hooks the bag's Preparing event to the instance's Validate method. The interval class pairs a
 * StateDefault with an integer Value that is range-checked before it reaches the bag. The other
 * two classes hold only a State.
 */
using Obrotro.ICA.Properties;
using Obrotro.GroupPolicy.Utilities.Transactions;
using System;
using System.ComponentModel;

namespace Obrotro.ICA.EUEMPolicies
{
    /// <summary>
    /// NotConfigured is 0, so it is the value of a default-initialized State.
    /// </summary>
    public enum State
    {
        NotConfigured = 0,
        Enabled = 1,
        Disabled = 2
    }

    /// <summary>
    /// Differs from State only in member 2, UseDefault instead of Disabled; only the interval class
    /// uses it.
    /// </summary>
    public enum StateDefault
    {
        NotConfigured = 0,
        Enabled = 1,
        UseDefault = 2
    }

    public sealed class IcaRoundTripCalculation : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public IcaRoundTripCalculation()
        {
            _properties = new TransactionalPropertyBag(this);
            // Wiring this in the constructor means every instance's Validate runs whenever its own
            // bag raises Preparing.
            _properties.Preparing += (s, e) => Validate();
        }

        public State State
        {
            // The getter and setter must use the same key string; a mismatch would read and write
            // separate bag entries.
            get { return _properties.Get<State>("State"); }
            set { _properties.Set<State>("State", value); }
        }

        public void Validate()
        {
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers live in the bag rather than in a backing delegate field, with this passed
            // alongside each one.
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }
        #endregion
    }

    public sealed class IcaRoundTripCalculationInterval : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public IcaRoundTripCalculationInterval()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State", value); }
        }

        public int Value
        {
            get { return _properties.Get<int>("Value"); }
            set
            {
                // The bounds are inclusive: 1 and 3600 pass, while 0 or 3601 throw before Set
                // runs, leaving the stored Value unchanged.
                if (value < 1 || value > 3600)
                { throw new InvalidOperationException(Resources.IcaRoundTripCheckPeriod_ValidationMessage); }

                _properties.Set<int>("Value", value);
            }
        }

        public void Validate()
        {
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }
        #endregion
    }

    public sealed class IcaRoundTripCalculationWhenIdle : INotifyPropertyChanged
    {
        private TransactionalPropertyBag _properties;

        public IcaRoundTripCalculationWhenIdle()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();
        }

        public State State
        {
            get { return _properties.Get<State>("State"); }
            set { _properties.Set<State>("State", value); }
        }

        public void Validate()
        {
        }

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }
        #endregion
    }
}
