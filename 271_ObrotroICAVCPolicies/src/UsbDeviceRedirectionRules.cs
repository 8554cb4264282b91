using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICA.VCPolicies
{
    /// <summary>
    /// Data object for the ICA\Client devices\USB devices\USB device redirection rules Policy.
    /// </summary>
    public sealed class UsbDeviceRedirectionRules : INotifyPropertyChanged
    {

		#region Private Member Varaibles

		/// <summary>
		/// The bag holds State and the rules collection under the keys "State" and "Values".
		/// </summary>
		TransactionalPropertyBag _properties;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public UsbDeviceRedirectionRules(TransactionalCollection<string> initialValues)
		{
			// The bag must exist before the Set below stores the collection.
			_properties = new TransactionalPropertyBag(this);
			// This handler is attached before the collection is stored.
			_properties.Preparing += (s, e) => Validate();

			//Initialize Immutable Values
			_properties.Set<TransactionalCollection<string>>("Values", initialValues);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gets or Sets the state of this property.
		/// Should be one of the following
		/// StateDefault.NotConfigured
		/// StateDefault.Enabled
		/// StateDefault.UseDefault
		/// </summary>
		public StateDefault State
		{
			// State is independent of Values, so changing it leaves the rule list untouched.
			get { return _properties.Get<StateDefault>("State"); }
			set { _properties.Set<StateDefault>("State", value); }
		}

		/// <summary>
		/// Gets the value of the property.
		/// </summary>
		public TransactionalCollection<string> Values
		{
			// There is no setter, so the collection object given to the constructor is the one
			// returned. Callers change rules by editing its contents.
			get { return _properties.Get<TransactionalCollection<string>>("Values"); }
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
