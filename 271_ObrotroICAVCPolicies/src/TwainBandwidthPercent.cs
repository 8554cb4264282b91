using System;
using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;

namespace Obrotro.ICA.VCPolicies
{
    /// <summary>
    /// Data object for the ICA\Client devices\Bandwidth\Scanner redirection bandwidth percent Policy.
    /// </summary>
    public sealed class TwainBandwidthPercent : INotifyPropertyChanged
    {

		#region Private Member Varaibles

		/// <summary>
		/// Every State and Value read or write goes through this bag, so the bag holds the object's
		/// only copy of both.
		/// </summary>
		TransactionalPropertyBag _properties;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public TwainBandwidthPercent()
		{
			_properties = new TransactionalPropertyBag(this);
			// Validate runs each time the bag raises Preparing, so checks added there cover State
			// and Value together.
			_properties.Preparing += (s, e) => Validate();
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
			// The key "State" must match the one used by the setter, or reads and writes would go
			// to different entries.
			get { return _properties.Get<StateDefault>("State"); }
			set { _properties.Set<StateDefault>("State", value); }
		}

		/// <summary>
		/// Sets or Gets the value of the property.
		/// Valid Range: 0-100
		/// </summary>
		public int Value
		{
			get { return _properties.Get<int>("Value"); }
			set {
                // Accepts 0 through 100 inclusive. For example, 100 is stored but 101 throws.
                if (value < 0 || value > 100)
                {
                    // A rejected value never reaches the bag, so the stored value stays as it was.
                    throw new InvalidOperationException(Properties.Resources.Percentage_ValidationMessage);
                }

                _properties.Set<int>("Value", value);
            }
		}

		/// <summary>
		/// Property Change Event
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			// Handlers are kept by the bag rather than by a field here, so change notices come
			// from wherever the bag records a change.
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
