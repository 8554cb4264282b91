/*
 * Keeps up to three CGP ports, each paired with a priority, in step with one Value string made of
 * repeated "port,priority;" entries. Setting Value parses it into the port and priority
 * properties, and setting any port or priority rebuilds Value through Update; the _updatingValue
 * flag keeps that rebuild from being parsed again. Everything lives in a TransactionalPropertyBag
 * whose Preparing event runs Validate, and only there are duplicate ports, missing priorities and
 * out-of-range ports rejected, because the port setters do no checking.
 */
using System;

using Obrotro.GroupPolicy.Utilities.Transactions;
using System.ComponentModel;
using Obrotro.ShadowPolicyUI.Properties;

namespace Obrotro.ICAPolicies
{
    public sealed class MultiPortPolicy : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;
        /// <summary>
        /// Set only for the duration of Update, so the Value writes made there skip OnValueChanged
        /// instead of re-parsing and re-entering the port setters.
        /// </summary>
        bool _updatingValue=false;
        
        public MultiPortPolicy()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => Validate();
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set("State", value); }
        }

        public string Value
        {
            get { return _properties.Get<string>("Value"); }
            // The new string is stored first, so OnValueChanged reads and parses the value that
            // was just assigned.
            set { _properties.Set("Value", value); OnValueChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        public void Validate()
        {
            OnValidate();
        }        

        public int CgpPort1
        {
            get { return _properties.Get(() => CgpPort1); }
            // Each port and priority setter stores its value and then calls Update, so Value
            // always reflects the latest pair.
            set { _properties.Set(() => CgpPort1, value); Update(); }
        }

        public int CgpPort2
        {
            get { return _properties.Get(() => CgpPort2); }
            set { _properties.Set(() => CgpPort2, value); Update(); }
        }

        public int CgpPort3
        {
            get { return _properties.Get(() => CgpPort3); }
            set { _properties.Set(() => CgpPort3, value); Update(); }
        }

        public MultiPortPolicyPriority CgpPort1Priority
        {
            get { return _properties.Get(() => CgpPort1Priority); }
            set { _properties.Set(()=>CgpPort1Priority,value); Update(); }
        }

        public MultiPortPolicyPriority CgpPort2Priority
        {
            get { return _properties.Get(() => CgpPort2Priority); }
            set { _properties.Set(() => CgpPort2Priority, value); Update(); }
        }

        public MultiPortPolicyPriority CgpPort3Priority
        {
            get { return _properties.Get(() => CgpPort3Priority); }
            set { _properties.Set(() => CgpPort3Priority, value); Update(); }
        }

        private void OnValueChanged()
        {
            // An empty or null Value leaves all ports unchanged, and so does any write made while
            // Update is running.
            if (_updatingValue || string.IsNullOrEmpty(Value)) return;

            // For "80,1;443,2;" the split gives ["80","1","443","2"], which fills slots 1 and 2
            // and clears slot 3. The array is taken before the setters below call Update and
            // rewrite Value, so those rewrites don't change what is parsed. int.Parse throws on an
            // entry that is not a number.
            string[] x = Value.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
            // With fewer than two entries, port 1 and its priority keep their old values, while
            // slots 2 and 3 are still cleared below.
            if (x.Length >= 2)
            {
                CgpPort1 = int.Parse(x[0]);
                CgpPort1Priority = (MultiPortPolicyPriority)int.Parse(x[1]);
            }

            if (x.Length >= 4)
            {
                CgpPort2 = int.Parse(x[2]);
                CgpPort2Priority = (MultiPortPolicyPriority)int.Parse(x[3]);
            }
            else
            {
                // A missing pair resets its slot to 0 and None, so Update later leaves that slot
                // out of Value.
                CgpPort2 = 0;
                CgpPort2Priority = MultiPortPolicyPriority.None;
            }

            if (x.Length >= 6)
            {
                CgpPort3 = int.Parse(x[4]);
                CgpPort3Priority = (MultiPortPolicyPriority)int.Parse(x[5]);
            }
            else
            {
                CgpPort3 = 0;
                CgpPort3Priority = MultiPortPolicyPriority.None;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure throws: duplicate ports, then ports
        /// without a priority, then the range checks. The &amp;&amp; conditions bind tighter than
        /// ||, so each line tests one pair on its own.
        /// </summary>
        private void OnValidate()
        {
            // Validate for unique values.
            if ((CgpPort1 == CgpPort2 && CgpPort1 > 0 && CgpPort2 > 0) ||
                (CgpPort1 == CgpPort3 && CgpPort1 > 0 && CgpPort3 > 0) ||
                (CgpPort2 == CgpPort3 && CgpPort2 > 0 && CgpPort3 > 0))
            {
                throw new InvalidOperationException(Resources.MultiPortPolicy_UniquePorts);
            }

            // Make sure every CGP port that has been set also has a priority
            if (CgpPort1 > 0 && CgpPort1Priority == MultiPortPolicyPriority.None ||
                CgpPort2 > 0 && CgpPort2Priority == MultiPortPolicyPriority.None ||
                CgpPort3 > 0 && CgpPort3Priority == MultiPortPolicyPriority.None)
            {
                throw new InvalidOperationException(Resources.MultiPortPolicy_PriorityNotSet);
            }

            // The accepted range is 0 to 65535; zero means the slot is unused.
            if (CgpPort1 > 65535 || CgpPort1 < 0)
            {
                // The message is the port's label resource with its underscores removed, followed
                // by the shared invalid-port text.
                throw new InvalidOperationException(Resources.MultiPortPolicy_CgpPort1.Replace("_","") + " " + Resources.MultiportPolicy_CGPPortInvalid);
            }

            if (CgpPort2 > 65535 || CgpPort2 < 0)
            {
                throw new InvalidOperationException(Resources.MultiPortPolicy_CgpPort2.Replace("_", "") + " " + Resources.MultiportPolicy_CGPPortInvalid);
            }

            if (CgpPort3 > 65535 || CgpPort3 < 0)
            {
                throw new InvalidOperationException(Resources.MultiPortPolicy_CgpPort3.Replace("_", "") + " " + Resources.MultiportPolicy_CGPPortInvalid);
            }
        }

        private void Update()
        {
            try
            {
                // Value is cleared and then appended to, so slots that are now unset leave no
                // stale entry, and the finally block clears the flag even if a setter throws.
                _updatingValue = true;
                // Reset the value to eliminate old entries
                Value = string.Empty;
                // Entries are packed in slot order with no placeholders, so if only ports 1 and 3
                // are set the result is "port1,p;port3,p;", and parsing that string puts port 3
                // into slot 2.
                if (CgpPort1 > 0 && CgpPort1Priority != MultiPortPolicyPriority.None)
                {
                    Value = CreatePortPriortyString(CgpPort1, CgpPort1Priority);
                }
                if (CgpPort2 > 0 && CgpPort2Priority != MultiPortPolicyPriority.None)
                {   
                    Value += CreatePortPriortyString(CgpPort2, CgpPort2Priority);
                }
                if (CgpPort3 > 0 && CgpPort3Priority != MultiPortPolicyPriority.None)
                {
                    Value += CreatePortPriortyString(CgpPort3, CgpPort3Priority);
                }
            }
            finally
            {
                _updatingValue = false;
            }
        }

        /// <summary>
        /// Returns "" for a zero port or a None priority; otherwise it writes the port and the
        /// priority's integer value, so port 443 with a priority whose value is 2 gives "443,2;".
        /// </summary>
        private static string CreatePortPriortyString(int port, MultiPortPolicyPriority priority)
        {
            if (port == 0 || priority == MultiPortPolicyPriority.None) return string.Empty;
            
            return port + "," + (int)priority + ";";
        }
    }
}
