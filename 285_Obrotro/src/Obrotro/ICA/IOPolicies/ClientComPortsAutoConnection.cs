using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.IOPolicies
{
    /// <summary>
    /// Auto Connect the client COM ports when a user logs on.
    /// </summary>
    public sealed class ClientComPortsAutoConnection : INotifyPropertyChanged
    {
        /// <summary>
        /// Property bag to hold the property values associated with this instance.
        /// </summary>
        private TransactionalPropertyBag _properties;

        /// <summary>
        /// Constructor for the ClientComPortsAutoConnection class.
        /// </summary>
        public ClientComPortsAutoConnection()
        {
            _properties = new TransactionalPropertyBag( this );
            // Validate runs whenever the bag raises Preparing, so checks placed in Validate need
            // no further wiring.
            _properties.Preparing += delegate { Validate( ); };
        }

        /// <summary>
        /// State associated with the ClientComPortsAutoConnection.
        /// </summary>
        public State State
        {
            // Getter and setter must share the "State" key; changing only one would read a
            // different entry than is written.
            get { return _properties.Get<State>( "State" ); }
            set { _properties.Set<State>( "State", value ); }
        }

        /// <summary>
        /// PropertyChanged routine implementation.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Handlers are held by the bag, so removal must also go through it.
            add { _properties.AddPropertyChangedHandler( this, value ); }
            remove { _properties.RemovePropertyChangedHandler( this, value ); }
        }

        /// <summary>
        /// Performs a custom validation on the instance data.
        /// </summary>
        public void Validate( )
        { }
    }
}
