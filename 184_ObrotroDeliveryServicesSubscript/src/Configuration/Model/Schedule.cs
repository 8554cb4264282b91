using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Model
{
    /// <summary>
    /// A run of the synchroniser: at a time of day, or (repeatMinutes above zero) every so many
    /// minutes, first at that time of day when one is given.
    /// </summary>
    public class Schedule : ConfigurationElement
    {
        private const string StartPropertyName = "start";
        private const string RepeatMinutesPropertyName = "repeatMinutes";

        [ConfigurationProperty(StartPropertyName, IsRequired = true, IsKey = true)]
        public TimeSpan Start
        {
            get { return (TimeSpan)this[StartPropertyName]; }
            set { this[StartPropertyName] = value; }
        }

        [ConfigurationProperty(RepeatMinutesPropertyName, IsRequired = false, DefaultValue = 0)]
        public int IntervalRepeatMinutes
        {
            get { return (int)this[RepeatMinutesPropertyName]; }
            set { this[RepeatMinutesPropertyName] = value; }
        }

        public bool IntervalRepeat
        {
            get { return IntervalRepeatMinutes > 0; }
        }
    }
}
