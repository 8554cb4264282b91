/*
 * Holds one StateAllowed setting in a TransactionalPropertyBag under "State". Change subscribers
 * live in the bag, and the bag's Preparing event calls Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    /// <summary>
    /// Shared as the setting type by seven other classes in this namespace. NotConfigured comes
    /// first, so it is the default value 0.
    /// </summary>
    public enum StateAllowed
    {
        NotConfigured,
        Allowed,
        Prohibited
    }

    /// <summary>
    /// The bag receives this instance in the constructor below.
    /// </summary>
    public sealed class DesktopWallpaper : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public DesktopWallpaper()
        {
            _properties = new TransactionalPropertyBag(this);
            _properties.Preparing += (s, e) => { Validate(); };
        }

        public StateAllowed State
        {
            get { return _properties.Get<StateAllowed>("State"); }
            set { _properties.Set<StateAllowed>("State", value); }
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
