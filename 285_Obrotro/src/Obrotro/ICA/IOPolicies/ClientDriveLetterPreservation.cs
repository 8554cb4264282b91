using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.IOPolicies
{
    /// <summary>
    /// Class representing the TryMapToClientDriveLetter policy.
    /// </summary>
    public sealed class ClientDriveLetterPreservation : INotifyPropertyChanged
    {
        /// <summary>
        /// Property bag to hold the property values associated with this instance.
        /// </summary>
        private TransactionalPropertyBag _properties;

        /// <summary>
        /// ClientDriveLetterPreservation class constructor.
        /// </summary>
        public ClientDriveLetterPreservation()
        {
            _properties = new TransactionalPropertyBag( this );
            // Validate is called each time the bag raises Preparing, so checks on the instance
            // data belong there.
            _properties.Preparing += delegate { Validate( ); };
        }

        /// <summary>
        /// State associated with the ClientDriveLetterPreservation.
        /// </summary>
        public State State
        {
            // Both accessors use the "State" key; they must change together so reads see what was
            // written.
            get { return _properties.Get<State>( "State" ); }
            set { _properties.Set<State>( "State", value ); }
        }

        /// <summary>
        /// PropertyChanged notification supporting routine.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // The bag, not a field here, keeps the handlers, so removal must go through it as
            // well.
            add { _properties.AddPropertyChangedHandler( this, value ); }
            remove { _properties.RemovePropertyChangedHandler( this, value ); }
        }

        /// <summary>
        /// Validates the ClientDriveLetterPreservation instance data.
        /// </summary>
        public void Validate( )
        { }
    }
}
