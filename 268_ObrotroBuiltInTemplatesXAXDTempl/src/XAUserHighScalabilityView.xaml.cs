/*
 * WPF user control whose markup bindings read from the settings object passed in.
 */
using System.Windows.Controls;
using Obrotro.BuiltInTemplates.XAXDTemplates;

namespace Obrotro.BuiltInTemplates.XAXDTemplates
{
    public partial class XAUserHighScalabilityView : UserControl
    {
        public XAUserHighScalabilityView(object settingObject)
        {
            InitializeComponent();
            // Set last, so it replaces any data context the markup itself assigns.
            DataContext = settingObject;
        }
    }
}
