/*
 * Declares the configuration section read by LoggerConfigurationParser: the time window and count
 * used to hold back repeated log messages, plus the required collection of log consumer
 * definitions.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration;

namespace Obrotro.DeliveryServices.Logging
{
    public class LoggerConfigurationSection : ConfigurationSection
    {
        private const string DuplicateIntervalAttributeName = "duplicateInterval";
        
        private const string DuplicateLimitAttributeName = "duplicateLimit";
        
        private const string ConsumersElementName = "logConsumers";

        /// <summary>
        /// Defaults to one minute when the attribute is absent. The validator rejects zero and
        /// negative spans, which keeps the duplicate window in LoggerImpl from being empty.
        /// </summary>
        [ConfigurationProperty(DuplicateIntervalAttributeName, DefaultValue="00:01:00", IsRequired=false)]
        [PositiveTimeSpanValidator]
        public TimeSpan DuplicateInterval
        {
            get
            {
                return (TimeSpan)this[DuplicateIntervalAttributeName];
            }
            set
            {
                this[DuplicateIntervalAttributeName] = value;
            }
        }

        /// <summary>
        /// Defaults to 10, and values below 2 fail validation when the section is read.
        /// </summary>
        [ConfigurationProperty(DuplicateLimitAttributeName, DefaultValue = "10", IsRequired=false)]
        [IntegerValidator(MinValue = 2)]
        public int DuplicateLimit
        {
            get
            {
                return (int)this[DuplicateLimitAttributeName];
            }
            set
            {
                this[DuplicateLimitAttributeName] = value;
            }
        }

        [ConfigurationProperty(ConsumersElementName, IsDefaultCollection=true, IsRequired=true)]
        public ObjectCollection LogConsumers
        {
            get
            {
                return this[ConsumersElementName] as ObjectCollection;
            }
        }

        /// <summary>
        /// Returning false lets the property setters above be used at runtime, because a read-only
        /// element would reject them.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }
    }
}
