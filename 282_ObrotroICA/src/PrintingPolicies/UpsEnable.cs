/*
 * Holds the policy that selects the UPS mode, as a state plus an EnableUPSenum value kept in a
 * transactional property bag, which also keeps the PropertyChanged subscriptions.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;
using Obrotro.ICA.PrintingPolicies;


namespace Obrotro.ICA.PrintingPolicies
{
    public sealed class UpsEnable : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public UpsEnable()
        {
            _properties = new TransactionalPropertyBag(this);
            // Validate runs whenever the bag raises Preparing; its body is empty, so every state
            // and mode combination passes.
            _properties.Preparing += (s, e) => Validate();
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }


        public EnableUPSenum Value
        {
            get { return _properties.Get<EnableUPSenum>("Value"); }
            set { _properties.Set("Value", value); }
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
