/*
 * Holds a StateDefault mode plus a time-zone choice as separate "State" and "Value" entries of one
 * TransactionalPropertyBag. Change handlers are kept by the bag, and its Preparing event calls
 * Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    /// <summary>
    /// UseServerTimeZone is first, so it is this enum's default value 0.
    /// </summary>
    public enum SessionTimeZoneOption
    {
        UseServerTimeZone,
        UseClientTimeZone
    }

    public sealed class SessionTimeZone : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public SessionTimeZone()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateDefault State
        {
            get { return _properties.Get<StateDefault>("State"); }
            set { _properties.Set<StateDefault>("State", value); }
        }

        /// <summary>
        /// Read and written independently of State, through its own bag key.
        /// </summary>
        public SessionTimeZoneOption Value
        {
            get { return _properties.Get<SessionTimeZoneOption>("Value"); }
            set { _properties.Set<SessionTimeZoneOption>("Value", value); }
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
