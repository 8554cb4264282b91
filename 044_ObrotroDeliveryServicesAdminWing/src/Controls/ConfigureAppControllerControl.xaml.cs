/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Obrotro.DeliveryServices.Admin.Wing.Common.Controls
{
    public partial class ConfigureAppControllerControl : UserControl 
    {
        public ConfigureAppControllerControl()
        {
            InitializeComponent();
        }
    }
}
