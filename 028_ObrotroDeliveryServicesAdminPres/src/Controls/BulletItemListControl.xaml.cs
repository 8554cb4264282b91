/*
 * The constructor only calls InitializeComponent, which loads the control's content defined in
 * XAML.
 */
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public partial class BulletItemListControl : UserControl
    {
        public BulletItemListControl()
        {
            InitializeComponent();
        }
    }
}
