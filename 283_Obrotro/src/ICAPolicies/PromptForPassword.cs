/*
 * Holds the single State setting of one policy in a TransactionalPropertyBag under the key
 * "State", passing PropertyChanged subscriptions to the bag with this instance. Validate is
 * attached to the bag's Preparing event when the object is built.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICAPolicies
{
    // Data object representing the "Prompt for password" policy.
    public sealed class PromptForPassword : INotifyPropertyChanged
    {
        public PromptForPassword()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();
        }

        public State State
        {
            // Getter and setter share the key "State", so renaming it in one alone would split
            // them.
            get { return _properties.Get<State>("State"); }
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
