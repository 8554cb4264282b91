/*
 * Holds one tri-state policy setting, stored in a TransactionalPropertyBag under the key "State"
 * instead of in a field. Change subscribers are registered with the same bag, and the bag's
 * Preparing event calls Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    /// <summary>
    /// Also the setting type of HostToClientRedirection and LocalTimeEstimation. NotConfigured is
    /// listed first, so it is the enum's default value 0.
    /// </summary>
    public enum State
    {
        NotConfigured,
        Enabled,
        Disabled
    }

    public sealed class AeroRedirection : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public AeroRedirection()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public State State
        {
            get { return _properties.Get<State>("State"); }
            set { _properties.Set<State>("State", value); }
        }

        #region Reporting changes

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _properties.AddPropertyChangedHandler(this, value); }
            remove { _properties.RemovePropertyChangedHandler(this, value); }
        }

        #endregion

        public void Validate() {}
    }
}
