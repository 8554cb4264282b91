using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICAPolicies
{
    // Data object representing the "Shadowing" policy.
    public sealed class Shadowing : INotifyPropertyChanged
    {
        /// <summary>
        /// Data object for the Shadowing policy's state. Validate runs on the bag's Preparing event
        /// but has no checks, so any State is accepted.
        /// </summary>
        public Shadowing()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();
        }

        public StateAllowed State
        {
            get { return _properties.Get<StateAllowed>("State"); }
            set { _properties.Set("State", value); }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
        }

        private TransactionalPropertyBag _properties;
    }
}
