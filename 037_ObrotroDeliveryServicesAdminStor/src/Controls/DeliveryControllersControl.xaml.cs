/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;

namespace Obrotro.DeliveryServices.Admin.Stores.Controls
{
	public partial class DeliveryControllersControl : UserControl
	{
		public DeliveryControllersControl()
		{
			this.InitializeComponent();
		}
	}
}
