using System.ComponentModel;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events
{
    /// <summary>
    /// Published before a property value changes. Subscribers can set Cancel to veto the change.
    /// </summary>
    public class PropertyChangingEvent : CompositePresentationEvent<PropertyChangingEventArgs>
    {
        #region Public Constructors

        public PropertyChangingEvent()
        {
        }

        #endregion Public Constructors
    }

    /// <summary>
    /// Setting Cancel rejects NewValue. CancelData can carry the reason back to the caller for
    /// validation feedback.
    /// </summary>
    public class PropertyChangingEventArgs : CancelEventArgs
    {
        public PropertyChangingEventArgs(string id, object newValue)
        {
            Id = id;
            NewValue = newValue;
        }

        /// <summary>
        /// Gets or sets the cancel data which is used to provide proper feedback for failed validations.
        /// </summary>
        /// <value>The cancel data.</value>
        public object CancelData { get; set; }

        /// <summary>
        /// Gets the identifier of the property that changed.
        /// </summary>
        /// <value>The id.</value>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the new value of the property that changed.
        /// </summary>
        /// <value>The new value.</value>
        public object NewValue { get; private set; }
    }
}
