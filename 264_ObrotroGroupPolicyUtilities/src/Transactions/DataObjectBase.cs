using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Serialization;

namespace Obrotro.GroupPolicy.Utilities.Transactions
{
    /// <summary>
    /// A class to support data model types that take advantage of the Obrotro transactional model
    /// </summary>
    public class DataObjectBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Created lazily by the Properties getter; null until it is first read or set.
        /// </summary>
        private TransactionalPropertyBag _properties;

        /// <summary>
        /// Default constructor (required for some serialization techniques)
        /// </summary>
        protected DataObjectBase() { } // Just making it protected so we can't accidentally try to instantiate it directly.

        /// <summary>
        /// Provides access to the properties bag that's available to all data objects.  In general, if you need to store a property
        /// as part of a DataObject, you need to store it in the Properties bag.
        /// </summary>
        protected TransactionalPropertyBag Properties
        {
            get
            {
                // A bag created here is subscribed to PropertiesPropertyChanged, so its
                // changes are forwarded just as for a bag assigned through the setter.
                if (_properties == null)
                {
                    _properties = new TransactionalPropertyBag();
                    _properties.PropertyChanged += PropertiesPropertyChanged;
                }
                return _properties;
            }
            set
            {
                // Unhooks the old bag first so that a replaced bag no longer raises events on this
                // object.
                if (_properties != null)
                {
                    _properties.PropertyChanged -= PropertiesPropertyChanged;
                }
                _properties = value;
                // Setting null throws here after the field has already been cleared.
                _properties.PropertyChanged += PropertiesPropertyChanged;
            }
        }

        private void PropertiesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the bag's events unchanged, so the property name is the bag key.
            this.OnPropertyChanged(e);
        }

        /// <summary>
        /// Implements the INPC property changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Implements the INPC property changed event.
        /// </summary>
        /// <param name="e">Event args that contain the name of the property changed.</param>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Checked for null on each call, so raising with no subscribers does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Provides an internal INPC event to propagate within the model so that dependent properties can be raised
        /// without raising events in the UI.
        /// </summary>
        public event PropertyChangedEventHandler InternalPropertyChanged;

        /// <summary>
        /// Must be called by any derivative class to cause the INPC internal property changed event to be raised.
        /// This is used to propagate INPC event from the model to the viewmodel without firing notifications into the
        /// view.  View Models will listen to these internal notifications to raise property changed events on their
        /// dependent properties as appropriate.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnInternalPropertyChanged(PropertyChangedEventArgs e)
        {
            // Raised only when a derived class calls it; the bag's changes reach PropertyChanged,
            // not this event.
            if (InternalPropertyChanged != null)
                InternalPropertyChanged(this, e);
        }
    }
}
