/*
 * Creates a WindowsEventLogger from a WindowsEventLoggerConfigSection. A null section or one of
 * another type throws, and errors from the logger's constructor, such as a missing event source,
 * pass through to the caller.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Logging
{
    /// <summary>
    /// Creates instances of <c>WindowsEventLogger</c>
    /// </summary>
    public class WindowsEventLoggerFactory : IConfiguredObjectFactory
    {
        public object CreateObject(ConfigurationElement section)
        {
            var windowsEventLoggerConfig = section as WindowsEventLoggerConfigSection;

            if (windowsEventLoggerConfig == null)
            {
                throw new ArgumentOutOfRangeException("section");
            }

            return new WindowsEventLogger(windowsEventLoggerConfig.SourceName);
        }
    }
}
