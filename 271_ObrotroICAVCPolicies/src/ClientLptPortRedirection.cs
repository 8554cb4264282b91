using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICA.VCPolicies
{
    /// <summary>
    /// Data object for the ICA\Client devices\Client LPT port redirection Policy.
    /// </summary>
    public sealed class ClientLptPortRedirection : INotifyPropertyChanged
    {

		#region Private Member Varaibles

		/// <summary>
		/// State is the only setting here, and the bag holds its only copy.
		/// </summary>
		TransactionalPropertyBag _properties;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public ClientLptPortRedirection()
		{
			_properties = new TransactionalPropertyBag(this);
			// Validate runs each time the bag raises Preparing, before a transaction is applied.
			_properties.Preparing += (s, e) => Validate();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets or Sets the state of this property.
		/// Should be one of the following
		/// StateAllowed.Allowed
		/// StateAllowed.Prohibited
		/// </summary>
		public StateAllowed State
		{
			// The setter accepts any StateAllowed, including NotConfigured, even though the
			// summary lists only two values.
			get { return _properties.Get<StateAllowed>("State"); }
			set { _properties.Set<StateAllowed>("State", value); }
		}

		/// <summary>
		/// Property Change Event
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			// Subscriptions are stored by the bag, so notices follow the bag's change tracking.
			add { _properties.AddPropertyChangedHandler(this, value); }
			remove { _properties.RemovePropertyChangedHandler(this, value); }
		}

		/// <summary>
		/// Validates the content for this data object.
		/// </summary>
		public void Validate()
		{

		}
		#endregion
	}
}
