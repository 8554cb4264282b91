/*
 * Wraps an AuthenticationProtocol for a list row. It copies the display name and enabled flag
 * once, at construction, and turns the flag into a localized Yes or No text. A null protocol gives
 * a null name, a disabled state and No.
 */
namespace Obrotro.DeliveryServices.Admin.Authentication.Models
{
	using Obrotro.DeliveryServices.Admin.Authentication.Model;
	using Obrotro.DeliveryServices.Admin.Authentication.Properties;

	/// <summary>
	/// ViewModel of the view that lists the authentication protocols from StoreFront
	/// </summary>
	public class ProtocolViewModel
	{
		public ProtocolViewModel(AuthenticationProtocol protocol)
		{
			Protocol = protocol;
			DisplayName = Protocol == null ? null : Protocol.DisplayName;
			IsEnabled = Protocol != null && Protocol.Enabled;
			Enabled = IsEnabled ? Resources.ProtocolsListControl_Yes : Resources.ProtocolsListControl_No;
		}

		public string DisplayName { get; private set; }

		public bool IsEnabled { get; private set; }

		public string Enabled { get; private set; }

		public AuthenticationProtocol Protocol { get; private set; }
	}
}
