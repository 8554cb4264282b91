#pragma warning disable 1591

namespace Obrotro.DeliveryServices.Admin.Roaming.Beacons.Views {
    
    
    /// <summary>
    /// BeaconsMainView
    /// </summary>
    public class BeaconsMainView : System.Windows.Controls.UserControl, Microsoft.ManagementConsole.IFormViewControl, System.Windows.Markup.IComponentConnector {
        
        
        #line 45 "..\..\..\Views\BeaconsMainView.xaml"
        internal Obrotro.Console.CommonControls.HeaderedPanel hasBeacons;
        
        #line default
        #line hidden
        
        
        #line 52 "..\..\..\Views\BeaconsMainView.xaml"
        internal Obrotro.Console.CommonControls.Text.FieldLabel2 InternalBeaconsLabel;
        
        #line default
        #line hidden
        
        
        #line 59 "..\..\..\Views\BeaconsMainView.xaml"
        internal Obrotro.Console.CommonControls.Text.FieldLabel2 ExternalBeaconsLabel;
        
        #line default
        #line hidden
        
        
        #line 62 "..\..\..\Views\BeaconsMainView.xaml"
        internal Obrotro.Console.CommonControls.ListControls.ObrotroListBox ExternalBeaconsList;
        
        #line default
        #line hidden
        
        private bool _contentLoaded;

        /// <summary>
        /// BeaconsMainView
        /// </summary>
        public BeaconsMainView() {
            InitializeComponent();
        }

        /// <summary>
        /// Resolves the beacon view model, hands it the form view and the
        /// dispatcher, and sets it as the data context of this control.
        /// </summary>
        public void Initialize(Microsoft.ManagementConsole.FormView view)
        {
            var viewModel = Obrotro.DeliveryServices.Admin.Utils.IoC.Resolve<Obrotro.DeliveryServices.Admin.Roaming.Beacons.ViewModels.BeaconViewModel>();

            Obrotro.DeliveryServices.Admin.Utils.Logging.Logger.TraceInfo("BeaconsMainView Initialize routine called");

            viewModel.View = view;
            viewModel.Dispatcher = Dispatcher;
            DataContext = viewModel;
            
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Obrotro.DeliveryServices.Admin.Roaming.BeaconsScopeNode;component/views/beacons" +
                    "mainview.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\..\Views\BeaconsMainView.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.hasBeacons = ((Obrotro.Console.CommonControls.HeaderedPanel)(target));
            return;
            case 2:
            this.InternalBeaconsLabel = ((Obrotro.Console.CommonControls.Text.FieldLabel2)(target));
            return;
            case 3:
            this.ExternalBeaconsLabel = ((Obrotro.Console.CommonControls.Text.FieldLabel2)(target));
            return;
            case 4:
            this.ExternalBeaconsList = ((Obrotro.Console.CommonControls.ListControls.ObrotroListBox)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
