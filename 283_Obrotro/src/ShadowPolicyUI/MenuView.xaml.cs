/*
 * Code-behind for a WPF editor bound to a MultiPortViewModel. After InitializeComponent creates
 * the named controls, the constructor sets the DataContext and links each label to its input.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Obrotro.ICAPolicies;

namespace Obrotro.ShadowPolicyUI
{
    public partial class MultiPortEditView : UserControl
    {

        public MultiPortEditView(MultiPortViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;

            // A label's Target lets its access key move focus to that control, so every port and
            // priority label is paired with its own field here.
            cgpDefaultLabel.Target = cgpDefaultPort;
            cgpDefaultPortPriorityLabel.Target = cgpDefaultPortPriority;

            cgpPort1Label.Target = cgpPort1;
            cgpPort1PriorityLabel.Target = cgpPort1Priority;

            cgpPort2Label.Target = cgpPort2;
            cgpPort2PriorityLabel.Target = cgpPort2Priority;

            cgpPort3Label.Target = cgpPort3;
            cgpPort3PriorityLabel.Target = cgpPort3Priority;
        }
    }
}
