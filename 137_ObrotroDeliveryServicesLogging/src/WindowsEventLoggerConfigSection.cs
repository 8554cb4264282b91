/*
 * A configuration section supplying the required event source name that WindowsEventLoggerFactory
 * passes to WindowsEventLogger.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Logging
{
    public class WindowsEventLoggerConfigSection : ConfigurationSection
    {
        public const string SourceNameElement = "sourceName";

        /// <summary>
        /// The source must already exist on the machine, or the WindowsEventLogger constructor
        /// throws.
        /// </summary>
        [ConfigurationProperty(SourceNameElement, IsRequired = true, IsKey = true, DefaultValue = "_")]
        [PathNameProperty]
        public string SourceName
        {
            get
            {
                return this[SourceNameElement] as string;
            }
            set
            {
                this[SourceNameElement] = value;
            }
        }
    }
}
