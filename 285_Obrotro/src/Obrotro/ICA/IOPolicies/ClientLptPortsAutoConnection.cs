using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.IOPolicies
{
    /// <summary>
    /// Auto connect Client LPT ports at logon.
    /// </summary>
    public sealed class ClientLptPortsAutoConnection : INotifyPropertyChanged
    {
        /// <summary>
        /// Property bag to hold the property values associated with this instance.
        /// </summary>
        private TransactionalPropertyBag _properties;

        /// <summary>
        /// ClientLptPortsAutoConnection class constructor.
        /// </summary>
        public ClientLptPortsAutoConnection()
        {
            _properties = new TransactionalPropertyBag( this );
            // Hooks Validate to the bag's Preparing event, so any check added to Validate runs
            // then.
            _properties.Preparing += delegate { Validate( ); };
        }

        /// <summary>
        /// State associated with the ClientLptPortsAutoConnection.
        /// </summary>
        public State State
        {
            // The "State" key must match in the getter and setter, or reads and writes would touch
            // separate entries.
            get { return _properties.Get<State>( "State" ); }
            set { _properties.Set<State>( "State", value ); }
        }

        /// <summary>
        /// PropertyChanged support routine.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscriptions go to the bag together with this instance, so add and remove must stay
            // paired.
            add { _properties.AddPropertyChangedHandler( this, value ); }
            remove { _properties.RemovePropertyChangedHandler( this, value ); }
        }

        /// <summary>
        /// Validate method for the ClientLptPortsAutoConnection class.
        /// </summary>
        public void Validate( )
        { }
    }
}
