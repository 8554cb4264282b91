/*
 * Wraps a MultiPortPolicy for a data-bound UI: three port numbers, a priority for each, and flags
 * that enable the matching controls. Port numbers and priorities are read from and written to the
 * wrapped policy on every access; only the enabled flags and option lists live here. Each priority
 * list is built from the one before it: port 2's list is port 1's list minus port 1's choice, and
 * port 3's list is port 2's list minus port 2's choice. Choosing a priority rebuilds the later
 * lists and resets the later choices to their first option, so lists must be built in port order.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Obrotro.ICAPolicies;
using Obrotro.GroupPolicy.Utilities;
using System.ComponentModel;
using Obrotro.ShadowPolicyUI.Properties;
using System.Diagnostics;
using System.Globalization;

namespace Obrotro.ShadowPolicyUI
{
    /// <summary>
    /// Every change made through a public setter is reported with PropertyChanged, using the
    /// property's own name.
    /// </summary>
    public class MultiPortViewModel : INotifyPropertyChanged
    {
        #region fields
            
        /// <summary>
        /// Shared with the caller; every port and priority setter writes to it at once, with no
        /// buffering here.
        /// </summary>
        private readonly MultiPortPolicy _dataObject;
        #endregion

        #region constructor
        public MultiPortViewModel(MultiPortPolicy dataObject)
        {
            _dataObject = dataObject;

            // These must exist before any selection getter runs, because each getter searches its
            // list.
            CGPPort1PriorityOptions = new ObservableCollection<PortPriority>();
            CGPPort2PriorityOptions = new ObservableCollection<PortPriority>();
            CGPPort3PriorityOptions = new ObservableCollection<PortPriority>();

            var VeryHigh   = Resources.MultiPortPolicy_VeryHigh;        
            var Medium     = Resources.MultiPortPolicy_Medium;
            var Low        = Resources.MultiPortPolicy_Low;

            // Order matters: the helper copies in list order, and index 0 becomes the default pick
            // for later ports, so VeryHigh is preferred over Medium and Medium over Low.
            CGPPort1PriorityOptions.Add(new PortPriority(VeryHigh,  MultiPortPolicyPriority.VeryHigh));
            CGPPort1PriorityOptions.Add(new PortPriority(Medium,    MultiPortPolicyPriority.Medium));
            CGPPort1PriorityOptions.Add(new PortPriority(Low,       MultiPortPolicyPriority.Low));
           
            // Port 2's options are the three priorities minus whatever port 1 holds. When port 1
            // maps to no option, the helper returns early, so port 2 keeps its empty list.
            // The selection below is then skipped.
            InitCgpPriorityOptions(CGPPort2PriorityOptions, CGPPort1PriorityOptions, CGPPort1PrioritySelected);

            // The first remaining option becomes port 2's priority only when the stored
            // CgpPort2Priority matches none of the options.
            if (CGPPort2PrioritySelected == null && CGPPort2PriorityOptions.Count > 0)
                CGPPort2PrioritySelected = CGPPort2PriorityOptions[0];

            // When port 2's selection was assigned above, its setter already rebuilt this list
            // from the same choice, so this call repeats that result.
            InitCgpPriorityOptions(CGPPort3PriorityOptions, CGPPort2PriorityOptions, CGPPort2PrioritySelected);

            // Replaces a stored CgpPort3Priority that matches no option with the first remaining
            // option. For example, with port 1 at VeryHigh and nothing else stored, port 2 becomes
            // Medium and port 3 becomes Low.
            if (CGPPort3PrioritySelected == null && CGPPort3PriorityOptions.Count > 0)
                CGPPort3PrioritySelected = CGPPort3PriorityOptions[0];

            // Writing the fields directly raises no PropertyChanged, which is harmless here
            // because no handler can be attached yet.
            cgpPort1Enabled = true;
            // Enabled state comes from the stored priorities, which may have been filled in above.
            // Port 3 is therefore enabled whenever port 2's options were rebuilt.
            cgpPort2Enabled = _dataObject.CgpPort1Priority != MultiPortPolicyPriority.None ? true : false;
            cgpPort3Enabled = _dataObject.CgpPort2Priority != MultiPortPolicyPriority.None ? true : false;


            // A priority picker is enabled only for a port number above zero, so zero and negative
            // numbers both disable it.
            cgpPort1PriorityEnabled = CGPPort1 > 0 ? true : false;
            cgpPort2PriorityEnabled = CGPPort2 > 0 ? true : false;
            cgpPort3PriorityEnabled = CGPPort3 > 0 ? true : false;
        }
        #endregion

        #region properties

        public int CGPPort1 
        {
            get
            {
                return _dataObject.CgpPort1;
            }

            set
            {
                _dataObject.CgpPort1 = value;
                // The port number is stored before the enabled flag changes, so handlers of either
                // event see the new number.
                OnPropertyChanged(() => CGPPort1);
                //Set priority enable status
                CGPPort1PriorityEnabled = value > 0 ? true : false;
            }
        }

        public int CGPPort2 
        {
            get
            {
                return _dataObject.CgpPort2;
            }

            set
            {
                _dataObject.CgpPort2 = value;
                OnPropertyChanged(() => CGPPort2);
                //Set priority enable status
                CGPPort2PriorityEnabled = value > 0 ? true : false;
            }
        }

        public int CGPPort3
        {
            get
            {
                return _dataObject.CgpPort3;
            }

            set
            {
                _dataObject.CgpPort3 = value;
                OnPropertyChanged(() => CGPPort3);
                //Set priority enable status
                CGPPort3PriorityEnabled = value > 0 ? true : false;
            }
        }

        private bool cgpPort1Enabled = true;
        /// <summary>
        /// Has no setter, so it stays true for the object's lifetime.
        /// </summary>
        public bool CGPPort1Enabled
        {
            get
            {
                return cgpPort1Enabled;
            }
        }
        
        private bool cgpPort2Enabled = false;
        public bool CGPPort2Enabled 
        {
            get
            {
                return cgpPort2Enabled;
            }
            private set
            {
                Trace.WriteLine("CGPPort2 enabled");
                cgpPort2Enabled = value;
                OnPropertyChanged(() => CGPPort2Enabled);
            }
        }

        private bool cgpPort3Enabled = false;
        public bool CGPPort3Enabled
        {
            get 
            {
                return cgpPort3Enabled;
            }
            private set 
            {
                cgpPort3Enabled = value;
                OnPropertyChanged(() => CGPPort3Enabled);
            }
        }

        private bool cgpPort1PriorityEnabled = true;
        public bool CGPPort1PriorityEnabled 
        {
            get
            {
                return cgpPort1PriorityEnabled;
            }
            private set
            {
                cgpPort1PriorityEnabled = value;
                OnPropertyChanged(() => CGPPort1PriorityEnabled);
            }
        }

        private bool cgpPort2PriorityEnabled = false;
        public bool CGPPort2PriorityEnabled 
        {
            get
            {
                return cgpPort2PriorityEnabled;
            }
            private set
            {
                cgpPort2PriorityEnabled = value;
                OnPropertyChanged(() => CGPPort2PriorityEnabled);
            }
        }

        private bool cgpPort3PriorityEnabled = false;
        public bool CGPPort3PriorityEnabled 
        {
            get
            {
                return cgpPort3PriorityEnabled;
            }
            private set
            {
                cgpPort3PriorityEnabled = value;
                OnPropertyChanged(() => CGPPort3PriorityEnabled);
            }
        }

        public ObservableCollection<PortPriority> CGPPort1PriorityOptions    { get; private set; }
        public ObservableCollection<PortPriority> CGPPort2PriorityOptions    { get; private set; }
        public ObservableCollection<PortPriority> CGPPort3PriorityOptions    { get; private set; }
        

        /// <summary>
        /// Maps the stored enum to the option with the same Value; returns null when the stored
        /// value, such as None, has no option. SingleOrDefault relies on each list holding distinct
        /// values, which the subtraction chain keeps.
        /// </summary>
        public PortPriority CGPPort1PrioritySelected
        {
            get
            {
                return CGPPort1PriorityOptions.SingleOrDefault(p => p.Value == _dataObject.CgpPort1Priority);
            }
            set
            {
                Trace.WriteLine("CGPPort1PrioritySelected");
                // A null selection is stored as None.
                _dataObject.CgpPort1Priority = value == null ? MultiPortPolicyPriority.None : value.Value;
                OnPropertyChanged(() => CGPPort1PrioritySelected);

                // With a null value the helper returns at once, so port 2's list keeps its old
                // contents and the next line picks its old first entry. The next line also expects
                // port 2's list to be non-empty.
                InitCgpPriorityOptions(CGPPort2PriorityOptions, CGPPort1PriorityOptions, value);

                // This cascades through port 2's setter. For example, choosing Low for port 1
                // gives port 2 the list {VeryHigh, Medium} with VeryHigh selected, then port 3 the
                // list {Medium} with Medium selected.
                CGPPort2PrioritySelected = CGPPort2PriorityOptions[0];

                CGPPort2Enabled = value != null ? true : false;
            }
        }

        public PortPriority CGPPort2PrioritySelected
        {
            get
            {
                return CGPPort2PriorityOptions.SingleOrDefault(p => p.Value == _dataObject.CgpPort2Priority);
            }
            set
            {
                _dataObject.CgpPort2Priority = value == null ? MultiPortPolicyPriority.None : value.Value;
                OnPropertyChanged(() => CGPPort2PrioritySelected);
                
                // Port 3's control is enabled before its list is rebuilt, and is disabled when
                // port 2 is cleared.
                CGPPort3Enabled = value != null ? true : false;
                
                InitCgpPriorityOptions(CGPPort3PriorityOptions, CGPPort2PriorityOptions, value);

                // Resets port 3 to the first remaining option whenever port 2 changes, replacing
                // any earlier port 3 choice.
                CGPPort3PrioritySelected = CGPPort3PriorityOptions[0];
            }
        }

        public PortPriority CGPPort3PrioritySelected
        {
            get
            {
                return CGPPort3PriorityOptions.SingleOrDefault(p => p.Value == _dataObject.CgpPort3Priority);
            }
            set
            {
                // End of the chain: no later list depends on port 3, so nothing else is rebuilt.
                _dataObject.CgpPort3Priority = value == null ? MultiPortPolicyPriority.None : value.Value;
                OnPropertyChanged(() => CGPPort3PrioritySelected);
            }
        }

        /// <summary>
        /// Computed on each read and never announced through PropertyChanged in this class. For
        /// example, port 1 = 80 with a priority whose Text is T, and ports 2 and 3 = 0, gives "80
        /// (T); ".
        /// </summary>
        public string MultiPortSetting
        {
            get 
            {
                return CreatePortPriortyString(CGPPort1, CGPPort1PrioritySelected) +
                       CreatePortPriortyString(CGPPort2, CGPPort2PrioritySelected) +
                       CreatePortPriortyString(CGPPort3, CGPPort3PrioritySelected);
            }
        }

        /// <summary>
        /// Returns an empty string for port 0 or a missing priority, so that port drops out of the
        /// summary.
        /// </summary>
        private static string CreatePortPriortyString(int port, PortPriority priority)
        {
            if (port == 0 || priority == null)
            {
                return string.Empty;
            }
            // The number is formatted with the current UI culture, not the invariant culture.
            return port.ToString(CultureInfo.CurrentUICulture) + " (" + priority.Text + "); ";
        }

        /// <summary>
        /// Refills colChange in place with colBase's entries except the one whose Value equals
        /// selectedItem's, so bound controls keep the same collection instance.
        /// </summary>
        private void InitCgpPriorityOptions(ObservableCollection<PortPriority> colChange,
                                            ObservableCollection<PortPriority> colBase,
                                            PortPriority selectedItem)
        {
            Trace.WriteLine("InitCgpPriorityOptions: ");
            if (selectedItem == null)
                return;

            // Clearing first keeps entries from the previous selection out of the list; the
            // collection raises change events for the clear and for each add.
            colChange.Clear();
            foreach (var item in colBase)
            {
                if (item.Value != selectedItem.Value)
                {
                    Trace.WriteLine("InitCgpPriorityOptions: " + item.Value);
                    // Copies are new instances; all matching in this class uses Value, never
                    // reference identity.
                    colChange.Add(new PortPriority(item.Text, item.Value));
                }

            }

        }
        #endregion

        #region Class PortPriority

        /// <summary>
        /// An immutable pair of display text and enum value that the priority lists bind to.
        /// </summary>
        public class PortPriority
        {
            private string _text;
            private MultiPortPolicyPriority _value;

            /// <summary>
            /// Leaves Text null and Value at the enum's default.
            /// </summary>
            public PortPriority()
            {

            }
            /// <param name="txt">MultiPortPolicyPriority text</param>
            /// <param name="val">MultiPortPolicyPriority</param>
            public PortPriority(String txt, MultiPortPolicyPriority val)
            {
                _text = txt;
                _value = val;
            }

            public String Text
            {
                get { return _text; }
            }

            public MultiPortPolicyPriority Value
            {
                get { return _value; }
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes the property name from the lambda through TypeInspection.NameOf, which keeps the
        /// raised name in step with a property rename. Nothing is raised when no handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> expr)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(TypeInspection.NameOf<T>(expr)));
            }
        }

        #endregion
    }
}
