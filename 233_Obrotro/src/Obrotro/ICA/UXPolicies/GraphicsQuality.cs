/*
 * Holds a StateDefault mode and a GraphicsQualityEnum level as two entries, "State" and "Value",
 * in one TransactionalPropertyBag. Both share the bag's change handlers, and its Preparing event
 * calls Validate.
 */
using System.ComponentModel;
using Obrotro.GroupPolicy.Utilities.Transactions;

namespace Obrotro.ICA.UXPolicies
{
    /// <summary>
    /// Also used by SessionTimeZone. NotConfigured is first, so it is the default value 0.
    /// </summary>
    public enum StateDefault
    {
        NotConfigured,
        Enabled,
        UseDefault
    }

    /// <summary>
    /// Lossless is first, so it is this enum's default value 0.
    /// </summary>
    public enum GraphicsQualityEnum
    {
        Lossless,
        High,
        Medium,
        Low
    }

    public sealed class GraphicsQuality : INotifyPropertyChanged
    {
        TransactionalPropertyBag _properties;

        public GraphicsQuality()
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
        /// Stored independently of State, so setting one entry leaves the other unchanged.
        /// </summary>
        public GraphicsQualityEnum Value
        {
            get { return _properties.Get<GraphicsQualityEnum>("Value"); }
            set { _properties.Set<GraphicsQualityEnum>("Value", value); }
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
