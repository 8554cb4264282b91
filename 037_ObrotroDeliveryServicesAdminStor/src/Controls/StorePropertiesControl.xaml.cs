/*
 * Code-behind for a WPF user control with no logic beyond loading its XAML in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
	/// <summary>
	/// Interaction logic for StorePropertiesControl.xaml
	/// </summary>
	public partial class StorePropertiesControl : UserControl
	{
		public StorePropertiesControl()
		{
			this.InitializeComponent();
		}
	}
}
